/*
 * Marks an order as transmitted in the payment engine, commits that change with a descriptive
 * message, and logs. If cancellation was requested beforehand, nothing is changed or committed,
 * yet Run still logs success.
 */
using System.Threading;
using System.Threading.Tasks;

using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;


namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class SetOrderTransmittedCommandRunner : CommandRunner
    {
        public override async Task Run(ICommand command, CancellationToken token)
        {
            var cmd = command as SetOrderTransmittedCommand;

            await this.WriteToStore(cmd, token);

            this.Logger.WriteLine(cmd.UserConfig, string.Format("Api::CommandProcessor - Setting of order with id {0} as transmitted correctly executed", cmd.OrderId.ToString()));
        }

        private async Task WriteToStore(SetOrderTransmittedCommand cmd, CancellationToken token)
        {
            if (!token.IsCancellationRequested)
            {
                // No result from this call is checked; ApplyChanges follows unconditionally
                // whenever the token was not cancelled.
                InterfaceProvider.Provide<IPaymentEngine>().SetOrderTransmitted(cmd.UserConfig, cmd.OrderId);

                await InterfaceProvider.Provide<IEngine>().ApplyChanges(cmd.UserConfig, string.Format("Set order with id {0} as transmitted", cmd.OrderId.ToString())).ConfigureAwait(false);
            }
        }
    }
}
