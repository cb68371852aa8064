/*
 * Streams every stored account to the caller in chunks. DispatchAccounts lists the user's IBANs
 * and sets the completion total to their count. It then turns them into an observable that
 * ChunkifyAndDispatchProgression groups, looking up each IBAN's account info per chunk and sending
 * it as an AccountsInfoEvent. Run logs success after the stream finishes.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Account;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetAccountsCommandRunner
        : CommandRunner<GetAccountsCommand>
    {
        public override async Task Run()
        {
            await this.DispatchAccounts().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of accounts correctly executed");
        }

        private async Task DispatchAccounts()
        {
            var engine = EngineProvider.Get<IAccountInfoEngine>();
            var ibans = engine.GetIbans(this.Command.UserConfig);
            // An unset Range falls back to Completion.DefaultRetrievingItemsRange.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : Completion.DefaultRetrievingItemsRange;
            // The IBAN sequence is enumerated once here for the total, before it is streamed
            // below.
            Completion.SetTotalOperations(ibans.Count());
            await ibans.ToObservable()
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    chunk =>
                    {
                        // Account details are fetched inside the callback, one chunk's IBANs at a
                        // time, rather than all before streaming.
                        var accountsInfo = chunk.Select(iban => engine.GetAccountInfo(this.Command.UserConfig, iban))
                            .ToList<Model.Account.IAccountInfo>();
                        this.DispatchEvent(
                            this.Command.Identification,
                            new AccountsInfoEvent(accountsInfo),
                            this.Command.UserConfig);
                    },
                    this.Token,
                    range)
                .ConfigureAwait(false);
        }
    }
}
