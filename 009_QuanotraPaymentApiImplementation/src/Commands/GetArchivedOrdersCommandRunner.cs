/*
 * Streams order summaries from the archive to the caller in chunks. DispatchOrders asks the
 * archive engine for order ids, with an optional count to skip and total to request, and sets the
 * completion total to the number returned. Each id is mapped to its order info as the observable
 * is consumed, and every chunk is sent as an OrdersInfoEvent.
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
    class GetArchivedOrdersCommandRunner
        : CommandRunner<GetArchivedOrdersCommand>
    {
        public override async Task Run()
        {
            await this.DispatchOrders().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of orders from archive correctly executed");
        }

        private async Task DispatchOrders()
        {
            var archiveEngine = EngineProvider.Get<IArchiveEngine>();
            // An unset Range uses Completion.DefaultRetrievingItemsRange, an unset
            // IgnoredOrdersCount becomes 0 and an unset TotalOrders becomes -1. The last two go
            // straight to GetOrdersIds.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : Completion.DefaultRetrievingItemsRange;
            int ignoredItemsCount = this.Command.IgnoredOrdersCount.HasValue ? this.Command.IgnoredOrdersCount.Value : 0;
            int totalOrders = this.Command.TotalOrders.HasValue ? this.Command.TotalOrders.Value : -1;
            var ordersIds = archiveEngine.GetOrdersIds(this.Command.UserConfig, ignoredItemsCount, totalOrders);
            // The total is the number of ids GetOrdersIds returned for these arguments.
            Completion.SetTotalOperations(ordersIds.Count());
            await ordersIds.ToObservable().Select(
                        orderId => archiveEngine.GetOrderInfo(this.Command.UserConfig, orderId))
                    .ChunkifyAndDispatchProgression(
                        this.Completion,
                        chunk => this.DispatchEvent(this.Command.Identification, new OrdersInfoEvent(chunk), this.Command.UserConfig),
                        this.Token,
                        range)
                    .ConfigureAwait(false);
        }
    }
}
