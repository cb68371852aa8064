namespace Quanotra.Payment.Api.Implementation.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Quanotra.Payment.Api.Commands;
    using Quanotra.Payment.Api.Implementation.Commands.Helpers;
    using Quanotra.Payment.Api.Results;
    using Quanotra.Payment.Api.Utils;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Business.Dta;
    using Quanotra.Payment.Business.Format;
    using Quanotra.Payment.Engine;
    using Quanotra.Payment.Engine.Buckets;
    using Quanotra.Payment.Engine.Queues;
    using Quanotra.Payment.Model.Dta;

    /// <summary>
    /// The <see cref="ProcessDtaCommandRunner"/> class runs the <see cref="ProcessDtaCommand"/>.
    /// </summary>
    internal class ProcessDtaCommandRunner : CommandRunner
    {
        private readonly ITemporaryFilesFolder Tff;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDtaCommandRunner"/> class.
        /// </summary>
        /// <param name="context">The command context.</param>
        public ProcessDtaCommandRunner(CommandContext context)
            : base(context)
        {
            // The folder service is resolved once per runner and shared by parsing, storing and
            // clearing.
            this.Tff = InterfaceProvider.Provide<ITemporaryFilesFolder>();
        }

        /// <summary>
        /// Runs the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The task.</returns>
        public override async Task Run(ICommand command, CancellationToken token)
        {
            // A command of another type gives null here, and the first use of cmd then throws.
            var cmd = command as ProcessDtaCommand;

            this.LogBegin(command.UserConfig, CommandKind.ProcessDta, command.Identification);

            try
            {
                // Item1 holds the parsed orders and Item2 the raw files taken from the temporary
                // folder; both go into the store together.
                var parseResult = await this.ProcessDta(cmd, token).ConfigureAwait(false);

                await this.AddToStore(cmd.UserConfig, parseResult.Item1, parseResult.Item2, token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Clear Tff due to Bad File processing
                await this.ClearTff(cmd.UserConfig, token).ConfigureAwait(false);
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace after
                // the awaited cleanup, and the caller still sees the failure.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            }

            this.Logger.WriteLine(cmd.UserConfig, $"Api::CommandProcessor - Processing of dta correctly executed");

            await this.DispatchCompleted(cmd);

            this.LogEnd(command.UserConfig, CommandKind.ProcessDta, command.Identification);
        }

        /// <summary>
        /// Processes the dta.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>Dta Files and Raw files.</returns>
        private async Task<Tuple<IEnumerable<IDtaFile>, IEnumerable<IFile>>> ProcessDta(ProcessDtaCommand cmd, CancellationToken token)
        {
            // Process the dta in Tff
            var files = this.Tff.GetAllFiles(cmd.UserConfig);
            var inputClassification = InterfaceProvider.Provide<IDtaClassifier>().Classify(cmd.UserConfig, files);
            var filesNames = InterfaceProvider.Provide<IDtaParser>().Parse(cmd.UserConfig, inputClassification);
            // Files the classifier rejects and files the parser could not read are reported
            // together, before anything is stored.
            var ignoredFiles = inputClassification.UnsupportedFiles.Concat(filesNames.Item2).ToList();
            await FilesHelper.Instance.DispatchIgnoredFiles(this.Dispatcher, cmd, ignoredFiles);

            // The raw files returned are those of the first Dta class only; this indexer throws if
            // the classifier produced no Dta entry, and ElementAt(0) throws if that entry is
            // empty, which sends Run into its catch path and clears the folder.
            return new Tuple<IEnumerable<IDtaFile>, IEnumerable<IFile>>(filesNames.Item1, inputClassification.SupportedClasses[FileFormats.Dta].ElementAt(0).Files);
        }

        /// <summary>
        /// Adds to the store.
        /// </summary>
        /// <param name="config">The user config.</param>
        /// <param name="dtaFiles">The dta files.</param>
        /// <param name="rawDtaFiles">The raw dta files.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The task.</returns>
        private async Task AddToStore(IUserConfig config, IEnumerable<IDtaFile> dtaFiles, IEnumerable<IFile> rawDtaFiles, CancellationToken token)
        {
            // When cancellation is already requested nothing is queued and the folder is kept, yet
            // Run still logs success and dispatches completion.
            if (!token.IsCancellationRequested)
            {
                // Update queues and buckets.
                var queue = InterfaceProvider.Provide<IDtaQueue>();
                var bucket = InterfaceProvider.Provide<IDtaFileBucket>();

                // The queue and bucket are filled before the folder is deleted, so the raw files
                // are kept before they leave the temporary folder.
                queue.AddDtaFiles(config, dtaFiles.ToArray());
                bucket.AddDtaFiles(config, rawDtaFiles.ToArray());

                // Clean Tff
                this.Tff.DeleteAllFiles(config);

                // Commit modified queues and buckets.
                await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, "Add some dta files").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Clears the Tff due to bad files processing.
        /// </summary>
        /// <param name="config">The user config.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The task.</returns>
        private async Task ClearTff(IUserConfig config, CancellationToken token)
        {
            // On cancellation the folder is left untouched and nothing is committed, though the
            // original exception is still rethrown.
            if (!token.IsCancellationRequested)
            {
                // Clean Tff
                this.Tff.DeleteAllFiles(config);

                // Commit modified buckets.
                await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, "Clear the Tff due to bad files processing").ConfigureAwait(false);
            }
        }
    }
}
