/*
 * Handles the get-statements command. It loads every stored statement report for the user into a
 * list and sets the completion total to that count. It then dispatches the reports as
 * StatementsEvent chunks with progress through ChunkifyAndDispatchProgression, under the runner's
 * cancellation token. Success is logged only after dispatch finishes.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine.Statement;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Runner that sends the stored statement reports to the client in chunks, with progress
    /// updates.
    /// </summary>
    class GetStatementsCommandRunner
        : CommandRunner<GetStatementsCommand>
    {
        public override async Task Run()
        {
            await this.DispatchStatements().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of statements correctly executed");
        }

        private async Task DispatchStatements()
        {
            // ToEnumerable blocks until the report stream completes, so the total count is known
            // before the first chunk is sent.
            var statements = EngineProvider.Get<IStatementReportEngine>().GetStatementReports(this.Command.UserConfig).ToEnumerable().ToList();
            // A command without Range uses the completion's default chunk size.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : Completion.DefaultRetrievingItemsRange;
            Completion.SetTotalOperations(statements.Count);
            await statements.ToObservable()
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    chunk => this.DispatchEvent(
                        this.Command.Identification,
                        new StatementsEvent(chunk),
                        this.Command.UserConfig),
                    this.Token,
                    range)
                .ConfigureAwait(false);
        }
    }
}
