/*
 * Adds the accounts carried by an AddAccountsCommand to the account store and reports which IBANs
 * went in. Run calls WriteToStore, which keeps only accounts whose IBAN passes the IBAN validator,
 * hands them to the account engine, and commits only when the engine reports at least one added
 * IBAN. Run then sends those IBANs as an OperationValidElementsEvent.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Utils;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Account;
using Quanotra.Payment.Model.Account;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class AddAccountsCommandRunner
        : CommandRunner<AddAccountsCommand>
    {
        public override async Task Run()
        {
            IEnumerable<string> addedIbans = await this.WriteToStore().ConfigureAwait(false);

            // No event is sent when nothing was added, including when cancellation made
            // WriteToStore return an empty list; the log line is written either way.
            if(addedIbans.Count() > 0)
            {
                this.DispatchEvent(this.Command.Identification, new OperationValidElementsEvent(addedIbans), this.Command.UserConfig);
            }

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Adding of accounts correctly executed");
        }

        private async Task<IEnumerable<string>> WriteToStore()
        {
            if (!this.Token.IsCancellationRequested)
            {
                var accountInfoEngine = EngineProvider.Get<IAccountInfoEngine>();
                IFinanceUtils ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();

                // Accounts with an invalid IBAN are dropped without any report: of three accounts
                // where one IBAN fails IsValid, only two reach AddAccountsInfos.
                IAccountInfo[] accountsToAdd = this.Command.Accounts
                    .Where(account => ibanUtils.IsValid(account.Iban))
                    .ToArray();

                IEnumerable<string> addedIbans = accountInfoEngine.AddAccountsInfos(this.Command.UserConfig, accountsToAdd);
                // When the engine adds nothing, no commit is made.
                if (addedIbans.Count() > 0)
                {
                    await EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Adding of accounts").ConfigureAwait(false);
                }

                return addedIbans;
            }

            // Reached only when cancellation was requested before any store access.
            return new List<string>();
        }
    }
}
