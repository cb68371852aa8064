/*
 * Moves an order out of the archive and commits the change. Run awaits WriteToStore and logs
 * success with the order id. Unless cancellation was already requested, WriteToStore calls
 * UnarchiveOrder and then applies the changes with a message naming the order.
 */
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Model.Payment;
using System.Globalization;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class UnarchiveOrderCommandRunner
        : CommandRunner<UnarchiveOrderCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Unarchiving of order with id {0} correctly executed",
                    this.Command.OrderId.ToString()));
        }

        private async Task WriteToStore()
        {
            // On cancellation nothing is unarchived or committed, yet Run still logs success.
            if (!this.Token.IsCancellationRequested)
            {
                var archiveEngine = EngineProvider.Get<IArchiveEngine>();
                archiveEngine.UnarchiveOrder(this.Command.UserConfig, this.Command.OrderId);

                await EngineProvider.Get<ICommitEngine>().ApplyChanges(
                    this.Command.UserConfig,
                    string.Format(CultureInfo.InvariantCulture, "Unarchive order with id {0}", this.Command.OrderId.ToString()))
                    .ConfigureAwait(false);
            }
        }
    }
}
