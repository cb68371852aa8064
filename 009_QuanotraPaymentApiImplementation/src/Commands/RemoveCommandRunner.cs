/*
 * Deletes one payment from the payment queue, commits the change, and announces it. WriteToStore
 * removes the payment and commits. Run then sends a Change flux event holding a
 * PaymentsRemovedEvent with the payment id, logs success, and dispatches completion. Nothing is
 * announced unless the write has returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Queues;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class RemoveCommandRunner : CommandRunner
    {
        public RemoveCommandRunner(CommandContext context)
            : base(context)
        {
        }

        public async override Task Run(ICommand command, CancellationToken token)
        {
            // Run expects a RemoveCommand; for any other type cmd is null and the first use of it
            // fails after LogBegin.
            RemoveCommand cmd = command as RemoveCommand;

            this.LogBegin(command.UserConfig, "REMOVE", command.Identification);
            await this.WriteToStore(cmd, token).ConfigureAwait(false);
            // Cancellation before the removal throws, so the event is dispatched only after a removal.
            await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, FluxTypes.Change, new PaymentsRemovedEvent(new List<string>() { cmd.PaymentIdentification }));
            this.Logger.WriteLine(cmd.UserConfig, string.Format("Api::CommandProcessor - Removing of payment with id {0} correctly executed", cmd.PaymentIdentification));

            await this.DispatchCompleted(cmd);
            this.LogEnd(command.UserConfig, "REMOVE", command.Identification);
        }

        async Task WriteToStore(RemoveCommand cmd, CancellationToken token)
        {
            // Checking before RemovePayments leaves the queue unchanged when the token is already
            // cancelled.
            token.ThrowIfCancellationRequested();

            IPaymentQueue queue = InterfaceProvider.Provide<IPaymentQueue>();

            // A one-element array removes exactly the payment named by the command.
            queue.RemovePayments(cmd.UserConfig, new string[] { cmd.PaymentIdentification });

            // The commit message names the removed payment's id and describes the change as
            // removal from the Pending queue.
            await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(cmd.UserConfig, string.Format("Removing of payment with id {0} from the Pending queue", cmd.PaymentIdentification)).ConfigureAwait(false);
        }
    }
}
