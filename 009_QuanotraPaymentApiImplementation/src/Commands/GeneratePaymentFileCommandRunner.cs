/*
 * Turns every payment in Released status into one payment file, validates it, then stores it and
 * dispatches completion. GeneratePaymentFile reads the payments from the queue and passes them to
 * the generator. ValidatePaymentFile hands the result to the file factory. WriteToStore records
 * the file's definition and its content, then commits both with a single ApplyChanges call. The
 * temporary files folder is resolved once in the constructor and reused by AddPaymentFileToTff. If
 * generation or validation throws, nothing is recorded.
 */
using System.Threading.Tasks;
using System.Threading;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Buckets;
using Quanotra.Payment.Engine.Collections;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base.Extensions;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class GeneratePaymentFileCommandRunner : CommandRunner
    {
        public GeneratePaymentFileCommandRunner(CommandContext context)
            : base(context)
        {
            this.Tff = InterfaceProvider.Provide<ITemporaryFilesFolder>();
        }

        /// <summary>
        /// Temporary files folder resolved when the runner is built; it receives the file content
        /// in AddPaymentFileToTff.
        /// </summary>
        ITemporaryFilesFolder Tff;

        public async override Task Run(ICommand command, CancellationToken token)
        {
            // Run expects a GeneratePaymentFileCommand; for any other type the as-cast yields
            // null, and the first use of cmd fails after LogBegin has run.
            GeneratePaymentFileCommand cmd = command as GeneratePaymentFileCommand;

            this.LogBegin(command.UserConfig, "GENERATE_PAYMENT_FILE", command.Identification);

            // Generation and validation do not consult the token, so they run in full even if
            // cancellation was already requested.
            IPaymentFile paymentFile = this.GeneratePaymentFile(cmd.UserConfig);
            this.ValidatePaymentFile(cmd.UserConfig, paymentFile);
            // If the token is already cancelled here, nothing is stored and the write throws.
            await WriteToStore(cmd.UserConfig, paymentFile, token);

            this.Logger.WriteLine(cmd.UserConfig, "Api::CommandProcessor - Generation of the payment file correctly executed");            

            // Completion is dispatched only after the commit has finished and the success line has
            // been logged.
            await this.DispatchCompleted(cmd);
            this.LogEnd(command.UserConfig, "GENERATE_PAYMENT_FILE", command.Identification);
        }

        IPaymentFile GeneratePaymentFile(IUserConfig config)
        {
            IPaymentGenerator generator = InterfaceProvider.Provide<IPaymentGenerator>();
            IPaymentQueue queue = InterfaceProvider.Provide<IPaymentQueue>();
            IApiInfo info = InterfaceProvider.Provide<IApiInfo>();

            // Only payments in Released status go into the file.
            var payments = queue.GetPaymentsFromStatus(config, PaymentStatuses.Released);
            // The API name and version from IApiInfo are passed along with the payments and
            // config.
            return generator.Generate(config, payments, info.GetApiName(), info.GetApiVersion(3));
        }

        void ValidatePaymentFile(IUserConfig config, IPaymentFile file)
        {
            IPaymentFileFactory factory = InterfaceProvider.Provide<IPaymentFileFactory>();

            factory.ValidatePaymentFile(config, file);
        }

        async Task WriteToStore(IUserConfig config, IPaymentFile paymentFile, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            IPaymentFileDefinitionCollection collection = InterfaceProvider.Provide<IPaymentFileDefinitionCollection>();
            // The definition is wrapped in a one-element array; it and the file content below are
            // committed together by ApplyChanges.
            collection.AddPaymentFileDefinitions(config, new IPaymentFileDefinition[] { paymentFile.Definition });

            this.AddPaymentFileToTff(config, paymentFile);

            // The commit message carries the definition's identification, tying the stored change
            // to this file.
            await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, string.Format("Store payment file definition with id {0}", paymentFile.Definition.Identification)).ConfigureAwait(false);
        }

        private void AddPaymentFileToTff(IUserConfig config, IPaymentFile paymentFile)
        {
            IXmlUtils xmlUtils = InterfaceProvider.Provide<IXmlUtils>();
            IFileFactory fileFactory = InterfaceProvider.Provide<IFileFactory>();

            // The file content is first made into a UTF-8 string, then encoded to UTF-8 bytes for
            // the stored file, which takes the payment file's own name.
            string paymentFileContent = xmlUtils.MakeUtf8String(paymentFile.Content);
            IFile fileToStore = fileFactory.Create(paymentFile.FileName, paymentFileContent.ToUTF8Bytes());

            this.Tff.AddFiles(config, new IFile[] { fileToStore });
        }
    }
}
