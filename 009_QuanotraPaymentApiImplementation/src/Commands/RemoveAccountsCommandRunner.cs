/*
 * Removes accounts by IBAN from the account store and reports which IBANs were removed.
 * WriteToStore passes the command's IBANs to the account engine without validation and commits
 * only when the engine returns at least one removed IBAN. Run then sends those IBANs as an
 * OperationValidElementsEvent.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Account;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class RemoveAccountsCommandRunner
        : CommandRunner<RemoveAccountsCommand>
    {
        public override async Task Run()
        {
            IEnumerable<string> removedIbans = await this.WriteToStore().ConfigureAwait(false);

            // No event is sent when nothing was removed or when cancellation made WriteToStore
            // return an empty list; the log line is written either way.
            if (removedIbans.Count() > 0)
            {
                this.DispatchEvent(this.Command.Identification, new OperationValidElementsEvent(removedIbans), this.Command.UserConfig);
            }

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Removing of accounts correctly executed");
        }

        private async Task<IEnumerable<string>> WriteToStore()
        {
            if (!this.Token.IsCancellationRequested)
            {
                var accountInfoEngine = EngineProvider.Get<IAccountInfoEngine>();
                IEnumerable<string> removedIbans = accountInfoEngine.RemoveAccountsInfos(this.Command.UserConfig, this.Command.Ibans.ToArray());
                // When the engine reports no removal, no commit is made.
                if (removedIbans.Count() > 0)
                {
                    await EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Removing of accounts").ConfigureAwait(false);
                }

                return removedIbans;
            }

            // Reached only when cancellation was requested before any store access.
            return new List<string>();
        }
    }
}
