using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Engine;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Responsible for launching a SetPasswordCommand on the api
    /// </summary>
    internal class SetPasswordCommandRunner : CommandRunner<SetPasswordCommand>
    {
        /// <summary>
        /// Executes the command itself and dispatches information about the status of the request
        /// </summary>
        public async override Task Run()
        {
            // SetPassword only stages the change; ApplyChanges persists it, so the two calls must
            // stay in this order.
            await WriteToStore();
            this.Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Setting of password correctly executed");
        }

        private async Task WriteToStore()
        {
            // Cancellation is checked once before staging, so a cancelled command stages and
            // applies nothing.
            if (!Token.IsCancellationRequested)
            {
                this.EngineProvider.Get<ICommitEngine>().SetPassword(this.Command.UserConfig, this.Command.NewPassword);
                await this.EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Api::CommandProcessor - Setting of password").ConfigureAwait(false);
            }
        }
    }
}
