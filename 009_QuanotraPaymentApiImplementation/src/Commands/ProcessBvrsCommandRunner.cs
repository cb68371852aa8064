/*
 * Imports Bvr files: it classifies the input files, extracts their images, parses notifications,
 * and passes unsupported or unparsable files on as ignored. It then stores the notifications and
 * images in chunks, empties the temporary files folder and commits. The progress total is images
 * plus notifications plus 2, and the two extra units are dispatched by hand, one after parsing and
 * one after the commit. If any step throws, the temporary files folder is emptied and committed
 * before the exception is rethrown.
 */
namespace Quanotra.Payment.Api.Implementation.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Quanotra.Payment.Api.Commands;
    using Quanotra.Payment.Api.Implementation.Commands.Helpers;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Business.Bvr;
    using Quanotra.Payment.Engine;
    using Quanotra.Payment.Engine.Bvr;
    using Quanotra.Payment.Engine.Statement;
    using Quanotra.Payment.Engine.Tff;
    using Quanotra.Payment.Model.Bvr;

    /// <summary>
    /// The <see cref="CommandRunner{T}"/> for <see cref="ProcessBvrsCommand"/>.
    /// </summary>
    internal class ProcessBvrsCommandRunner : CommandRunner<ProcessBvrsCommand>
    {
        /// <inheritdocs />
        public override async Task Run()
        {
            try
            {
                // ProcessBvr is synchronous and sets the progress total, so the total is known
                // before this first single unit is dispatched.
                var result = this.ProcessBvr();
                this.Completion.DispatchProgression(1);
                await this.AddToStore(result.Item1, result.Item2).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace. If ClearTff
                // itself throws, that new exception replaces the original one.
                await this.ClearTff().ConfigureAwait(false);
                throw;
            }

            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Processing of bvrs correctly executed");
        }

        private Tuple<IEnumerable<IBvrNotification>, IEnumerable<IFile>> ProcessBvr()
        {
            var inputFiles = this.GetInputFiles();

            var fileClassification = InterfaceProvider.Provide<IBvrClassifier>().Classify(
                this.Command.UserConfig,
                inputFiles);

            // Images are extracted from the same classification before parsing; the parser is
            // requested from InterfaceProvider separately for each call.
            var images = InterfaceProvider.Provide<IBvrParser>()
                .ExtractImages(this.Command.UserConfig, fileClassification);

            var parsingResult = InterfaceProvider.Provide<IBvrParser>().Parse(
                this.Command.UserConfig,
                fileClassification);

            // The ignored files are the classifier's unsupported files plus the files listed in
            // Item2 of the parse result; for example, 1 unsupported file and 2 rejected by the
            // parser give 3 ignored files.
            var ignoredFiles = fileClassification.UnsupportedFiles.Concat(parsingResult.Item2).ToList();

            FilesHelper.Instance.DispatchIgnoredFiles(this.DispatchWarning, this.Command, ignoredFiles);
            // For example, 3 images and 10 notifications give 15 operations; the extra 2 match the
            // DispatchProgression(1) calls in Run and at the end of AddToStore.
            this.Completion.SetTotalOperations(images.Count() + parsingResult.Item1.Count() + 2);
            return new Tuple<IEnumerable<IBvrNotification>, IEnumerable<IFile>>(parsingResult.Item1, images);
        }

        private async Task AddToStore(IEnumerable<IBvrNotification> bvrNotifications, IEnumerable<IFile> images)
        {
            // Cancellation is checked only once here; when it is set, nothing is stored, the
            // temporary files stay and nothing is committed.
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            var engine = EngineProvider.Get<IBvrEngine>();
            var imagesEngine = EngineProvider.Get<IBvImageFolder>();

            await bvrNotifications.ToObservable()
                .ChunkifyAndDispatchProgression(this.Completion, bvrs => engine.AddBvrs(this.Command.UserConfig, bvrs.ToArray()), this.Token);

            // The temporary files are deleted after the notifications are added and before the
            // images are added and the changes committed.
            EngineProvider.Get<ITemporaryFilesFolder>().DeleteAllFiles(this.Command.UserConfig);

            await images.ToObservable()
                .ChunkifyAndDispatchProgression(this.Completion, chunk => imagesEngine.AddImages(this.Command.UserConfig, chunk.ToArray()), this.Token);

            await EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Add some bvrs").ConfigureAwait(false);

            // This is the last of the two hand-dispatched units counted in the total.
            this.Completion.DispatchProgression(1);
        }

        private async Task ClearTff()
        {
            // When cancelled, the cleanup is skipped as well, so the temporary files remain after
            // a failed, cancelled import.
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            EngineProvider.Get<ITemporaryFilesFolder>().DeleteAllFiles(this.Command.UserConfig);
            await EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Clear the Tff due to bad files processing").ConfigureAwait(false);
        }
    }
}
