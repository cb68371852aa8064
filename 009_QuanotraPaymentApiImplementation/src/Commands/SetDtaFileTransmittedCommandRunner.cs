namespace Quanotra.Payment.Api.Implementation.Commands
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Quanotra.Payment.Api.Commands;
    using Quanotra.Payment.Api.Results;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Engine;
    using Quanotra.Payment.Engine.Buckets;
    using Quanotra.Payment.Engine.Queues;

    /// <summary>
    /// The <see cref="SetDtaFileTransmittedCommandRunner"/> class runs the <see cref="SetDtaFileTransmittedCommand"/>.
    /// </summary>
    internal class SetDtaFileTransmittedCommandRunner : CommandRunner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetDtaFileTransmittedCommandRunner"/> class.
        /// </summary>
        /// <param name="context">The command context.</param>
        public SetDtaFileTransmittedCommandRunner(CommandContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Runs the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The task.</returns>
        public override async Task Run(ICommand command, CancellationToken token)
        {
            // A command of another type gives null here, and reading cmd inside WriteToStore then
            // throws.
            var cmd = command as SetDtaFileTransmittedCommand;

            this.LogBegin(command.UserConfig, CommandKind.SetDtaFileTransmitted, command.Identification);

            await this.WriteToStore(cmd, token);

            this.Logger.WriteLine(cmd.UserConfig, $"Api::CommandProcessor - Setting of dta file {cmd.DtaFileName} as transmitted correctly executed");

            await this.DispatchCompleted(cmd);

            this.LogEnd(command.UserConfig, CommandKind.SetDtaFileTransmitted, command.Identification);
        }

        /// <summary>
        /// Writes to store.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The task.</returns>
        private async Task WriteToStore(SetDtaFileTransmittedCommand cmd, CancellationToken token)
        {
            // When cancellation is requested the file is neither marked nor removed, but Run still
            // logs success and dispatches completion.
            if (!token.IsCancellationRequested)
            {
                // Update queues and buckets.
                var queue = InterfaceProvider.Provide<IDtaQueue>();
                var bucket = InterfaceProvider.Provide<IDtaFileBucket>();

                // The file is marked as transmitted in the queue, and its raw copy is removed from
                // the bucket under the same name, so both changes go into one commit.
                queue.SetDtaTransmitted(cmd.UserConfig, new string[] { cmd.DtaFileName });
                bucket.RemoveDtaFiles(cmd.UserConfig, new string[] { cmd.DtaFileName });

                // Commit modified buckets.
                await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(cmd.UserConfig, $"Set dta file {cmd.DtaFileName} as transmitted").ConfigureAwait(false);
            }
        }
    }
}
