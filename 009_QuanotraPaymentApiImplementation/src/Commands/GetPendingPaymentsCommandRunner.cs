/*
 * Streams pending payments to the caller in chunks. DispatchPayments sets the completion total
 * from the engine's pending-payment count. It then feeds the engine's pending payments through
 * ChunkifyAndDispatchProgression, sending each chunk as a PaymentsContentEvent, and Run logs
 * success afterwards.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetPendingPaymentsCommandRunner
        : CommandRunner<GetPendingPaymentsCommand>
    {
        public override async Task Run()
        {
            await this.DispatchPayments().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of pending payments correctly executed");
        }

        private async Task DispatchPayments()
        {
            var engine = EngineProvider.Get<IPaymentEngine>();
            // An unset Range falls back to Completion.DefaultRetrievingItemsRange.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : Completion.DefaultRetrievingItemsRange;
            // The total comes from a separate count call, made before the payments themselves are
            // read.
            Completion.SetTotalOperations(engine.GetPendingPaymentsCount(this.Command.UserConfig));
            // Every chunk is sent tagged PaymentStatuses.Pending, whatever payments it contains.
            await engine.GetPendingPayments(this.Command.UserConfig)
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    chunk => this.DispatchEvent(
                        this.Command.Identification,
                        new PaymentsContentEvent(PaymentStatuses.Pending, chunk),
                        this.Command.UserConfig),
                    this.Token,
                    range)
                .ConfigureAwait(false);
        }
    }
}
