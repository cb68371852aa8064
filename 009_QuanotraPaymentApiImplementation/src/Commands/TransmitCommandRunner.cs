/*
 * Uploads each file in the temporary files folder as the payment file of its order. TransmitFiles
 * sets the progress total to the folder's file count and handles one file per chunk. For each file
 * it derives the order id from the file name, looks up the order title and uploads through the
 * transmitter with the login session. On acceptance it marks the order as transmitted
 * automatically, removes the file from the folder and commits. A rejected upload or any failure
 * becomes a warning for that file, an expired session gets its own warning, and none of these is
 * rethrown from the callback.
 */
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Engine.Tff;
using Quanotra.Payment.Transmission.Exceptions;
using Quanotra.Payment.Transmission.Login;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class TransmitCommandRunner : CommandRunner<TransmitCommand>
    {
        public override async Task Run()
        {
            await TransmitFiles().ConfigureAwait(false);

            Logger.WriteLine
            (
                Command.UserConfig,
                $"Api::CommandProcessor - Transmission of payments correctly executed"
            );
        }

        private async Task TransmitFiles()
        {
            var tff = this.EngineProvider.Get<Engine.Tff.ITemporaryFilesFolder>();
            var files = tff.GetAllFiles(Command.UserConfig);

            this.Completion.SetTotalOperations(tff.GetFilesCount(Command.UserConfig));

            // Single throws unless the chunk holds exactly one file; the range argument passed
            // below is 1.
            await files.ChunkifyAndDispatchProgression(this.Completion, async chunk =>
            {
                var file = chunk.Single();
                try
                {
                    var paymentFileFactory = Base.InterfaceProvider.Provide<Business.Payment.Generation.IPaymentFileFactory>();

                    // The Guid constructor throws on a null or malformed identification, which
                    // lands in the general catch and reports the file as not transmitted.
                    var orderId = new System.Guid(paymentFileFactory.GetIdentificationFromFileName(file.FileName));
                    var transmitted = await TransmitFile(Command.Session, orderId, file)
                        .ConfigureAwait(false);

                    if (transmitted)
                    {
                        // Each accepted file is committed on its own, so files already stored stay
                        // recorded if a later file fails.
                        await UpdateStoreForFile(orderId, file)
                            .ConfigureAwait(false);

                        Logger.WriteLine
                        (
                            Command.UserConfig,
                            string.Format
                            (
                                CultureInfo.InvariantCulture,
                                "Api::CommandProcessor - Transmission of payment file {0} correctly executed",
                                file.FileName
                            )
                        );
                    }
                    else
                    {
                        Logger.WriteLine
                        (
                            Command.UserConfig,
                            string.Format
                            (
                                CultureInfo.InvariantCulture,
                                "Api::CommandProcessor - The file {0} has not been accepted",
                                file.FileName
                            )
                        );

                        // A rejection by the transmitter leaves the file in the folder and the
                        // order state unchanged.
                        DispatchWarning(Command.Identification, Command.UserConfig, WarningCodes.FileNotTransmitted, file.FileName);
                    }
                }
                catch (SessionExpiredException)
                {
                    // An expired session is reported with its own warning code instead of
                    // FileNotTransmitted; C# requires this specific catch to come before the
                    // general one.
                    Logger.WriteLine
                    (
                        Command.UserConfig,
                        "Api::CommandProcessor - The session has expired"
                    );

                    DispatchWarning(Command.Identification, Command.UserConfig, WarningCodes.SessionExpired, "The session has expired");
                }
                catch (System.Exception)
                {
                    // Any other exception from the file name, the order lookup, the upload or the
                    // store update is logged, reported as FileNotTransmitted and not rethrown.
                    Logger.WriteLine
                    (
                        Command.UserConfig,
                        string.Format
                        (
                            CultureInfo.InvariantCulture,
                            "Api::CommandProcessor - The file {0} could not be transmitted",
                            file.FileName
                        )
                    );

                    DispatchWarning(Command.Identification, Command.UserConfig, WarningCodes.FileNotTransmitted, file.FileName);
                }
            }, this.Token, 1)
            .ConfigureAwait(false);
        }

        private async Task<bool> TransmitFile(ILoginSession session, System.Guid orderId, IFile file)
        {
            var transmitter = Base.InterfaceProvider.Provide<Transmission.ITransmitter>();

            // The title is taken from the order whose id was parsed from the file name.
            var orderTitle = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>()
                .GetOrderInfo(Command.UserConfig, orderId).Title;

            return await transmitter.UploadPaymentFile(Command.UserConfig, session, orderTitle, file, this.Token)
                .ConfigureAwait(false);
        }

        private async Task UpdateStoreForFile(System.Guid orderId, IFile file)
        {
            // The bank already has the file, so it is recorded even when cancellation comes after
            // the upload.
            var paymentEngine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();

            // The state is set before the folder entry is removed, and both changes go into the
            // commit below.
            paymentEngine.SetOrderTransmissionState(Command.UserConfig, orderId, Model.Payment.TransmissionStates.Automatically);

            // Remove the transmitted file from the TFF (to avoid to delete it when the TFF is revoked)
            this.EngineProvider.Get<Engine.Tff.ITemporaryFilesFolder>()
                .RemoveFiles(Command.UserConfig, new[] { file.FileName });

            await this.EngineProvider.Get<Engine.ICommitEngine>()
                .ApplyChanges(Command.UserConfig, $"Transmit order with id {orderId}")
                .ConfigureAwait(false);
        }
    }
}
