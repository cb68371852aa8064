/*
 * Imports statement files: it classifies them against every payment file definition held by the
 * payment engine, parses them into statement reports and passes the classifier's unsupported files
 * on as ignored. It then adds the reports to the store in chunks, empties the temporary files
 * folder and commits. The progress total is the number of reports. Exceptions are not caught, so a
 * failure leaves the temporary files folder and the store without a commit from this runner.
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
    using Quanotra.Payment.Api.Responses.Codes;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Business.Format;
    using Quanotra.Payment.Business.Statement;
    using Quanotra.Payment.Engine;
    using Quanotra.Payment.Engine.Payment;
    using Quanotra.Payment.Engine.Statement;
    using Quanotra.Payment.Engine.Tff;
    using Quanotra.Payment.Model.Statement;

    /// <summary>
    /// The <see cref="CommandRunner{T}"/> for <see cref="ProcessStatementsCommand"/>.
    /// </summary>
    internal class ProcessStatementsCommandRunner : CommandRunner<ProcessStatementsCommand>
    {
        /// <inheritdocs />
        public override async Task Run()
        {
            var statementReports = this.ProcessStatements();

            // The total is just the report count, with no extra units for the deletion or the
            // commit.
            this.Completion.SetTotalOperations(statementReports.Count());
            await this.UpdateStore(statementReports).ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Processing of statements correctly executed");
        }

        private IEnumerable<IStatementReport> ProcessStatements()
        {
            IEnumerable<IFile> inputFiles = this.GetInputFiles();

            // The definitions come from the engine as an observable; ToEnumerable turns them into
            // a sequence that blocks while it is read by the classifier.
            var definitions = EngineProvider.Get<IPaymentEngine>()
                .GetAllPaymentFileDefinitions(this.Command.UserConfig)
                .ToEnumerable();

            var fileClassification = InterfaceProvider.Provide<IStatementClassifier>().Classify(
                this.Command.UserConfig,
                inputFiles,
                definitions);

            // The parser receives only the classification, so files the classifier could not match
            // never reach it.
            var statementReports = InterfaceProvider.Provide<IStatementParser>().Parse(
                    this.Command.UserConfig,
                    fileClassification);

            // Only the classifier's unsupported files are reported; the parser yields no separate
            // list of rejected files here.
            FilesHelper.Instance.DispatchIgnoredFiles(this.DispatchWarning, this.Command, fileClassification.UnsupportedFiles);

            return statementReports;
        }

        private async Task UpdateStore(IEnumerable<IStatementReport> statementReports)
        {
            // If cancellation was requested, nothing is added, the temporary files are kept and
            // nothing is committed.
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            var engine = EngineProvider.Get<IStatementReportEngine>();

            // Each chunk is added as an array; the token is passed so that chunking can stop once
            // cancellation is requested.
            await statementReports.ToObservable()
                .ChunkifyAndDispatchProgression(this.Completion, reports => engine.AddStatementReports(this.Command.UserConfig, reports.ToArray()), this.Token);

            // The temporary files are deleted only after every report chunk has been added, and
            // before the commit.
            EngineProvider.Get<ITemporaryFilesFolder>().DeleteAllFiles(this.Command.UserConfig);

            await EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Add some statement reports").ConfigureAwait(false);
        }
    }
}
