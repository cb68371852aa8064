/*
 * Streams info for every current order to the caller in chunks. DispatchOrders lists order ids
 * from the payment engine and sets the completion total to their count. It maps each id to its
 * order info as the observable is consumed and sends each chunk as an OrdersInfoEvent; Run logs
 * success once streaming ends.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetOrdersCommandRunner
        : CommandRunner<GetOrdersCommand>
    {
        public override async Task Run()
        {
            await this.DispatchOrders().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of orders correctly executed");
        }

        private async Task DispatchOrders()
        {
            var engine = EngineProvider.Get<IPaymentEngine>();
            var ordersIds = engine.GetOrdersIds(this.Command.UserConfig);
            // An unset Range falls back to Completion.DefaultRetrievingItemsRange.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value: Completion.DefaultRetrievingItemsRange;
            // Counting enumerates the id sequence once before it is streamed again below.
            Completion.SetTotalOperations(ordersIds.Count());
            // Each order's info is read only when its id flows through the stream.
            await ordersIds.ToObservable().Select(
                        orderId => engine.GetOrderInfo(this.Command.UserConfig, orderId))
                    .ChunkifyAndDispatchProgression(
                        this.Completion,
                        chunk => this.DispatchEvent(this.Command.Identification, new OrdersInfoEvent(chunk), this.Command.UserConfig),
                        this.Token,
                        range)
                    .ConfigureAwait(false);
        }
    }
}
