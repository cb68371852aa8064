/*
 * Releases the payments a command lists into an existing order and commits only when at least one
 * payment was released. It then dispatches an OrderPaymentsAddedFluxEvent carrying the ids the
 * engine actually released. WriteToStore returns those ids, or an empty list when cancelled, and
 * Run uses the count to decide whether to dispatch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;


namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class ReleasePaymentsCommandRunner : CommandRunner
    {
        public override async Task Run(ICommand command, CancellationToken token)
        {
            var cmd = command as ReleasePaymentsCommand;

            var payments = await this.WriteToStore(cmd, token).ConfigureAwait(false);

            // The event carries the engine's returned ids, which may be fewer than requested; with
            // none released, nothing is dispatched but success is still logged.
            if (payments.Count() > 0)
            {
                await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, new OrderPaymentsAddedFluxEvent(cmd.OrderId, payments));
            }

            this.Logger.WriteLine(cmd.UserConfig, string.Format("Api::CommandProcessor - Releasing of payments to order with id {0} correctly executed", cmd.OrderId.ToString()));
        }

        private async Task<IEnumerable<string>> WriteToStore(ReleasePaymentsCommand cmd, CancellationToken token)
        {
            if (!token.IsCancellationRequested)
            {
                var paymentEngine = InterfaceProvider.Provide<IPaymentEngine>();
                
                var payments = paymentEngine.ReleasePayments(cmd.UserConfig, cmd.OrderId, cmd.PaymentsIdentifications.ToArray());

                // Skipping ApplyChanges when nothing was released avoids committing an unchanged
                // store.
                if (payments.Count() > 0)
                {
                    await InterfaceProvider.Provide<IEngine>().ApplyChanges(cmd.UserConfig, string.Format("Release payments in order with id {0}", cmd.OrderId)).ConfigureAwait(false);
                }

                return payments;
            }
            else
            {
                // An empty list on cancellation makes Run skip the event while still logging.
                return new List<string>();
            }
        }
    }
}
