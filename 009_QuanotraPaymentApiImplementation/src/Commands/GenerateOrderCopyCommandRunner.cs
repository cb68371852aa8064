/*
 * Copies an order's raw payment file into the temporary files folder and commits the change. Run
 * awaits GenerateOrderCopy and then logs success with the order id. Unless cancellation was
 * requested, the private method reads the raw file from the live or archived orders, adds it to
 * ITemporaryFilesFolder and applies the changes with a message naming the order.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Engine.Tff;
using System.Globalization;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class GenerateOrderCopyCommandRunner
        : CommandRunner<GenerateOrderCopyCommand>
    {
        public override async Task Run()
        {
            await this.GenerateOrderCopy();

            Logger.WriteLine(
                this.Command.UserConfig,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Generation of the order copy with id {0} correctly executed",
                    this.Command.OrderId.ToString()));
        }

        private async Task GenerateOrderCopy()
        {
            // When cancellation was already requested, nothing is read or stored, yet Run still
            // logs success.
            if (!this.Token.IsCancellationRequested)
            {
                var rawPaymentFileEngine = EngineProvider.Get<IRawPaymentFileEngine>();
                // A null FromArchive counts as false, so the file is read with fromArchive false
                // unless the command sets it to true.
                bool fromArchive = this.Command.FromArchive.HasValue && this.Command.FromArchive.Value;
                IFile orderFileCopy = rawPaymentFileEngine.GetRawFile(
                    this.Command.UserConfig,
                    fromArchive,
                    this.Command.OrderId);

                EngineProvider.Get<ITemporaryFilesFolder>()
                    .AddFiles(this.Command.UserConfig, new[] { orderFileCopy });

                await EngineProvider.Get<ICommitEngine>().ApplyChanges(
                    this.Command.UserConfig,
                    string.Format(CultureInfo.InvariantCulture, "Store order file copy from order with id {0}", this.Command.OrderId.ToString()))
                    .ConfigureAwait(false);
            }
        }
    }
}
