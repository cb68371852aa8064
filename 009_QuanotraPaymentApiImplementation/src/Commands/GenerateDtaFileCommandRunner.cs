/*
 * Runs a GenerateDtaFileCommand: the named DTA file is fetched from the IDtaFileBucket, added to
 * the temporary files folder and committed through ICommitEngine with a message naming the file,
 * and then completion is dispatched. Run wraps these steps in begin and end log entries tagged
 * GENERATE_DTA_FILE with the command identification. It awaits each step before starting the next,
 * because the store step uses the file that the generation step returns.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Buckets;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class GenerateDtaFileCommandRunner : CommandRunner
    {
        /// <summary>
        /// Resolved once in the constructor and reused for every Run on this runner instance.
        /// </summary>
        private ITemporaryFilesFolder Tff;

        public GenerateDtaFileCommandRunner(CommandContext context) : base(context)
        {
            this.Tff = InterfaceProvider.Provide<ITemporaryFilesFolder>();
        }

        public async override Task Run(ICommand command, CancellationToken token)
        {
            var generateDtaFileCommand = command as GenerateDtaFileCommand;

            this.LogBegin(command.UserConfig, "GENERATE_DTA_FILE", command.Identification);

            var dtaFile = this.GenerateDtaFile(generateDtaFileCommand.UserConfig, generateDtaFileCommand.DtaFileName);

            await this.WriteToStore(generateDtaFileCommand.UserConfig, dtaFile, token);

            this.Logger.WriteLine(generateDtaFileCommand.UserConfig, "Api::CommandProcessor - Generation of the dta file correctly executed");

            await this.DispatchCompleted(generateDtaFileCommand);

            this.LogEnd(command.UserConfig, "GENERATE_DTA_FILE", command.Identification);
        }
        private IFile GenerateDtaFile(IUserConfig config, string dtaFileName)
        {
            return InterfaceProvider.Provide<IDtaFileBucket>().GetDtaFile(config, dtaFileName);
        }

        private async Task WriteToStore(IUserConfig config, IFile dtaFile, CancellationToken token)
        {
            // When cancellation was already requested, nothing is added or committed, yet Run
            // still logs success and dispatches completion afterwards.
            if (!token.IsCancellationRequested)
            {
                this.Tff.AddFiles(config, new IFile[] { dtaFile });
                await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(config, $"Store raw dta file with name {dtaFile.FileName}").ConfigureAwait(false);
            }
        }


    }
}
