/*
 * Handles a process-bvr command by turning the files in a user's temporary files folder into bvr
 * notifications and images. The files are classified first, and that classified set feeds both
 * image extraction and parsing. Files the classifier marks unsupported and files the parser
 * rejects are dispatched as ignored. Notifications are then queued, the temporary files deleted,
 * images added to the image folder, and the change committed. If any step throws, the temporary
 * folder is emptied and committed before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Core.Helpers;
using Quanotra.Payment.Api.Implementation.Params;
using Quanotra.Payment.Api.Implementation.Targets;
using Quanotra.Payment.Api.Message;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Requests;
using Quanotra.Payment.Base.Responses;
using Quanotra.Payment.Base.Results;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business;
using Quanotra.Payment.Business.Bvr;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Buckets;
using Quanotra.Payment.Engine.Helpers;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Model.Container;
using Quanotra.Payment.Storage;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Implementation of <see cref="CommandRunner"/> for processing bvr
    /// </summary>
    internal class ProcessBvrCommandRunner : CommandRunner
    {
        /// <summary>
        /// Source of the incoming files. It is emptied both after a successful store and after a
        /// failure.
        /// </summary>
        private readonly ITemporaryFilesFolder Tff;

        private readonly IImageFolder          ImagesFolder;

        /// <summary>
        /// Both folders are resolved once here and reused for the lifetime of this runner.
        /// </summary>
        public ProcessBvrCommandRunner(CommandContext context)
            :  base(context)
        {
            this.Tff          = InterfaceProvider.Provide<ITemporaryFilesFolder>();
            this.ImagesFolder = InterfaceProvider.Provide<IImageFolder>();
        }

        public override async Task Run(ICommand command, CancellationToken token)
        {
            var cmd = command as ProcessBvrCommand;

            this.LogBegin(command.UserConfig, nameof(CommandType.PROCESS_BVR), command.Identification);

            // A failure anywhere in parsing or storing triggers the cleanup below. The bare throw
            // then rethrows the original exception unchanged.
            try
            {
                var data = await this.ProcessBvr(cmd, token).ConfigureAwait(false);

                // Item1 holds the parsed notifications and Item2 the extracted images.
                await this.AddToStore(cmd.UserConfig, data.Item1, data.Item2, token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                await this.ClearTff(cmd.UserConfig, token).ConfigureAwait(false);

                throw;
            }

            
            this.Logger.WriteLine(cmd.UserConfig, "Api::CommandProcessor - Processing of bvr correctly executed");

            await this.DispatchCompleted(cmd);

            this.LogEnd(command.UserConfig, nameof(CommandType.PROCESS_BVR), command.Identification);
        }


        private async Task<Tuple<IEnumerable<IBvrNotification>, IEnumerable<IFile>>> ProcessBvr(
            ProcessBvrCommand cmd,
            CancellationToken token)
        {
            var files = this.Tff.GetAllFiles(cmd.UserConfig);

            var files2 = InterfaceProvider.Provide<IBvrClassifier>().Classify(cmd.UserConfig, files);

            var images = InterfaceProvider.Provide<IBvrParser>().ExtractImages(cmd.UserConfig, files2);

            // Parse returns a pair: Item1 holds the notifications and Item2 the files it could not
            // handle.
            var data = InterfaceProvider.Provide<IBvrParser>().Parse(cmd.UserConfig, files2);


            // For example, two unsupported files from the classifier plus one parser reject give a
            // list of three ignored files.
            var notProcessedFiles = files2.UnsupportedFiles
                .Concat(data.Item2)
                .ToList();

            await Helpers.FilesHelper.Instance.DispatchIgnoredFiles(this.Dispatcher, cmd, notProcessedFiles);

            return new Tuple<IEnumerable<IBvrNotification>, IEnumerable<IFile>>(data.Item1, images);
        }



        private async Task AddToStore(IUserConfig config, IEnumerable<IBvrNotification> bvrNotifications, IEnumerable<IFile> images, CancellationToken token)
        {
            // On cancellation nothing is queued or deleted and no commit is made, yet Run still
            // logs success and dispatches completion.
            if (token.IsCancellationRequested)
            {
                return;
            }

            // Notifications are queued before the temporary files are deleted and the images
            // added, and the single commit comes after all three.
            InterfaceProvider.Provide<IBvrQueue>().AddBvr(config, bvrNotifications.ToArray());

            this.Tff.DeleteAllFiles(config);
            this.ImagesFolder.AddImages(config, images.ToArray());

            await
                InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, "Add some bvr").ConfigureAwait(false);
        }

        private async Task ClearTff(IUserConfig config, CancellationToken token)
        {
            // Cancellation skips the cleanup too, and the caller still rethrows the original
            // exception.
            if (token.IsCancellationRequested)
            {
                return;
            }

            this.Tff.DeleteAllFiles(config);

            await
                InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, "Clear the Tff due to bad files processing").ConfigureAwait(false);
        }
    }
}
