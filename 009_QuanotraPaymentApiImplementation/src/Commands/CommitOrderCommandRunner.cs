/*
 * Commits an order. Unless cancellation was already requested, it calls the payment engine's
 * CommitOrder for the command's order ID and then awaits ICommitEngine.ApplyChanges. Run logs
 * success in both cases.
 */
using Quanotra.Payment.Api.Commands;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class CommitOrderCommandRunner : CommandRunner<CommitOrderCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore()
                      .ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Committing of order with id {this.Command.OrderId.ToString()} correctly executed");
        }

        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            // The engine call must come before ApplyChanges so the commit includes the order's new
            // state.
            this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().CommitOrder(this.Command.UserConfig, this.Command.OrderId);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Commit order with id " + this.Command.OrderId)
                                     .ConfigureAwait(false);
        }
    }
}
