/*
 * Executes an unrelease request: WriteToStore asks the payment engine to remove the listed
 * payments from the order and, if any were removed, commits through the engine's ApplyChanges with
 * a descriptive message. Run then publishes an OrderPaymentsRemovedFluxEvent listing only the
 * identifications the engine reported, and logs completion.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class UnreleasePaymentsCommandRunner : CommandRunner
    {
        public override async Task Run(ICommand command, CancellationToken token)
        {
            // The command's fields drive both the store write and the dispatched event.
            var cmd = command as UnreleasePaymentsCommand;
            
            var succeed = await this.WriteToStore(cmd, token).ConfigureAwait(false);

            // No event is dispatched when nothing was removed, e.g. when cancellation was
            // requested and WriteToStore returned an empty list; the log line below is written in
            // either case.
            if (succeed.Count() > 0)
            {
                await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, new OrderPaymentsRemovedFluxEvent(cmd.OrderId, succeed));
            }

            this.Logger.WriteLine(cmd.UserConfig, "Api::CommandProcessor - Unreleasing of payments from order with id {0} correctly executed", cmd.OrderId.ToString());
        }

        private async Task<IEnumerable<string>> WriteToStore(UnreleasePaymentsCommand cmd, CancellationToken token)
        {
            // Cancellation is checked once, before the engine call; the token is not passed on to
            // the unrelease or the commit, so these are not interrupted once started.
            if (!token.IsCancellationRequested)
            {
                var unreleasePayments = InterfaceProvider.Provide<IPaymentEngine>().UnreleasePayments(cmd.UserConfig, cmd.OrderId, cmd.PaymentsIdentifications.ToArray());

                // Changes are applied only when the engine reports at least one unreleased
                // payment, so an empty result leaves nothing to commit.
                if (unreleasePayments.Count() > 0)
                {
                    await InterfaceProvider.Provide<IEngine>().ApplyChanges(cmd.UserConfig, string.Concat("Unrelease payments from order with id ", cmd.OrderId)).ConfigureAwait(false);
                }

                return unreleasePayments;
            }

            return new List<string>();
        }
    }
}
