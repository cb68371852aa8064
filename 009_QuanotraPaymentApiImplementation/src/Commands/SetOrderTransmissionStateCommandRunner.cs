/*
 * Sets an order's transmission state from the command. Unless cancellation was already requested,
 * it calls the payment engine's SetOrderTransmissionState and then awaits
 * ICommitEngine.ApplyChanges. Run logs success even when the write was skipped.
 */
using Quanotra.Payment.Api.Commands;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class SetOrderTransmissionStateCommandRunner : CommandRunner<SetOrderTransmissionStateCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore()
                      .ConfigureAwait(false);
            Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Setting of order with id {this.Command.OrderId.ToString()} to new transmission state correctly executed");
        }

        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }
            
            // The state change is made in the engine first, so the ApplyChanges that follows
            // includes it.
            this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().SetOrderTransmissionState(this.Command.UserConfig, this.Command.OrderId, this.Command.TransmissionState);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Set order with id " + this.Command.OrderId + " to new transmission state")
                                     .ConfigureAwait(false);
        }
    }
}
