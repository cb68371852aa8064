/*
 * Replaces the stored info of the account with the given IBAN and commits it. Run awaits
 * WriteToStore and logs success afterwards, even when cancellation skipped the write. Unless
 * cancellation was requested, WriteToStore calls ModifyAccountInfo with the new account info and
 * then applies the changes with a message naming the IBAN.
 */
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Account;
using System.Globalization;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class ModifyAccountCommandRunner
        : CommandRunner<ModifyAccountCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Modification of account with IBAN {0} correctly executed",
                    this.Command.Iban));
        }

        private async Task WriteToStore()
        {
            if (!this.Token.IsCancellationRequested)
            {
                var accountInfoEngine = EngineProvider.Get<IAccountInfoEngine>();
                accountInfoEngine.ModifyAccountInfo(this.Command.UserConfig, this.Command.Iban, this.Command.NewAccountInfo);

                // The commit runs unconditionally after the modification, unlike the add and
                // remove runners, which commit only when the engine reports changed IBANs.
                await EngineProvider.Get<ICommitEngine>().ApplyChanges(
                    this.Command.UserConfig,
                    string.Format(CultureInfo.InvariantCulture, "Modifying account with IBAN {0}", this.Command.Iban))
                    .ConfigureAwait(false);
            }
        }
    }
}
