/*
 * Releases one payment, commits the change, and announces it. WriteToStore marks the payment
 * released in the payment queue and commits. Run then sends a Change flux event carrying the
 * Released status and the payment id, logs success, and dispatches completion. Nothing is
 * announced unless the write has returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base.Extensions;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class ReleaseCommandRunner : CommandRunner
    {
        public ReleaseCommandRunner(CommandContext context) : base(context)
        {
        }

        public async override Task Run(ICommand command, CancellationToken token)
        {
            // Run expects a ReleaseCommand; for any other type cmd is null and the first use of it
            // fails after LogBegin.
            ReleaseCommand cmd = command as ReleaseCommand;

            this.LogBegin(command.UserConfig, "RELEASE", command.Identification);
            await this.WriteToStore(cmd, token).ConfigureAwait(false);
            // Cancellation before the write throws, so the event is dispatched only after a release.
            await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, FluxTypes.Change, new PaymentsStatusEvent(PaymentStatuses.Released, new List<string>() { cmd.PaymentIdentification }));
            this.Logger.WriteLine(cmd.UserConfig, string.Format("Api::CommandProcessor - Releasing of payment with id {0} correctly executed", cmd.PaymentIdentification));

            await this.DispatchCompleted(cmd);
            this.LogEnd(command.UserConfig, "RELEASE", command.Identification);
        }

        async Task WriteToStore(ReleaseCommand cmd, CancellationToken token)
        {
            // Checking before SetPaymentsReleased leaves the queue unchanged when the token is
            // already cancelled.
            token.ThrowIfCancellationRequested();

            IPaymentQueue queue = InterfaceProvider.Provide<IPaymentQueue>();
            
            // A one-element array releases exactly the payment named by the command.
            queue.SetPaymentsReleased(cmd.UserConfig, new string[] { cmd.PaymentIdentification });

            // The commit message names the released payment's id.
            await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(cmd.UserConfig, string.Format("Release payment with id {0}", cmd.PaymentIdentification)).ConfigureAwait(false);
        }
    }
}
