/*
 * Imports payment status reports: it parses the files, merges them with reports already stored for
 * the same order and payment, and derives per-order summaries of accepted and rejected payments.
 * It then stores the merged reports, marks the payments through the payment engine, empties the
 * temporary files folder and commits. Finally it raises change events for each order, built from
 * the payments the engine returned. The progress total is the merged report count plus the summary
 * count.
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
    using Quanotra.Payment.Api.Implementation.Responses;
    using Quanotra.Payment.Api.Responses.Codes;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Business.Format;
    using Quanotra.Payment.Business.StatusReport;
    using Quanotra.Payment.Engine;
    using Quanotra.Payment.Engine.Payment;
    using Quanotra.Payment.Engine.StatusReport;
    using Quanotra.Payment.Engine.Tff;
    using Quanotra.Payment.Model.StatusReport;

    /// <summary>
    /// The <see cref="CommandRunner{T}"/> for <see cref="ProcessStatusReportsCommand"/>.
    /// </summary>
    internal class ProcessStatusReportsCommandRunner : CommandRunner<ProcessStatusReportsCommand>
    {
        /// <inheritdocs />
        public override async Task Run()
        {
            var statusReports = this.ProcessStatusReports();
            // The summaries are built from the merged reports, and ToList makes them computed
            // once, so counting and storing work on the same list.
            var orderStatusSummaries = StatusReportsHelper.Instance.GetOrderStatusSummaries(this.Command.UserConfig, statusReports)
                .ToList();

            // For example, 4 merged reports that yield 2 summaries give a total of 6 operations.
            this.Completion.SetTotalOperations(statusReports.Count() + orderStatusSummaries.Count);

            var processedOrderStatusSummaries = await this.UpdateStore(statusReports, orderStatusSummaries).ConfigureAwait(false);
            // The list is empty when UpdateStore returned early on cancellation, so no events are
            // raised then.
            if (processedOrderStatusSummaries.Count() > 0)
            {
                this.DispatchEvents(processedOrderStatusSummaries);
            }

            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Processing of payments status reports correctly executed");
        }

        private IEnumerable<IStatusReport> ProcessStatusReports()
        {
            var parser = InterfaceProvider.Provide<IStatusReportParser>();

            IEnumerable<IFile> inputFiles = this.GetInputFiles();

            var definitions = EngineProvider.Get<IPaymentEngine>()
                .GetAllPaymentFileDefinitions(this.Command.UserConfig)
                .ToEnumerable();

            var fileClassification = InterfaceProvider.Provide<IStatusReportClassifier>().Classify(
                this.Command.UserConfig,
                inputFiles,
                definitions);

            var statusReports = parser.Parse(
                this.Command.UserConfig,
                fileClassification);

            // ToList runs every store lookup now, before the merge, instead of during the merge's
            // enumeration.
            var oldStatusReports = this.GetOldStatusReports(statusReports).ToList();
            // The new reports come first in the sequence handed to Merge, followed by their stored
            // counterparts; the merged list is what gets stored and summarised.
            var mergedStatusReports = parser.Merge(
                this.Command.UserConfig,
                statusReports.Concat(oldStatusReports)).ToList();

            // Only the classifier's unsupported files are reported as ignored.
            FilesHelper.Instance.DispatchIgnoredFiles(this.DispatchWarning, this.Command, fileClassification.UnsupportedFiles);

            return mergedStatusReports;
        }

        /// <summary>
        /// Lazily yields the stored report for each current report whose OrderId and
        /// PaymentIdentification already exist in the store; current reports with no stored match
        /// yield nothing. The false argument is passed unchanged to both the existence check and
        /// the lookup.
        /// </summary>
        private IEnumerable<IStatusReport> GetOldStatusReports(IEnumerable<IStatusReport> currentStatusReports)
        {
            var statusReportEngine = EngineProvider.Get<IStatusReportEngine>();

            foreach (var currentStatusReport in currentStatusReports)
            {
                // Each match costs two store calls, a check and then a read.
                if (statusReportEngine.StatusReportExists(
                    this.Command.UserConfig,
                    false,
                    currentStatusReport.OrderId,
                    currentStatusReport.PaymentIdentification))
                {
                    yield return statusReportEngine.GetStatusReport(
                        this.Command.UserConfig,
                        false,
                        currentStatusReport.OrderId,
                        currentStatusReport.PaymentIdentification);
                }
            }
        }

        private void DispatchEvents(IEnumerable<OrderStatusSummary> summaries)
        {
            // Events are not raised once cancellation has been requested.
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            foreach (var summary in summaries)
            {
                // An order gets at most two events, one for accepted and one for rejected
                // payments; for example, 2 accepted and 0 rejected give a single Accepted event.
                if (summary.AcceptedPayments.Count() > 0)
                {
                    this.DispatchEvent(
                        this.Command.Identification,
                        new OrderPaymentsChangedEvent(
                            summary.OrderId,
                            summary.AcceptedPayments,
                            PaymentStatuses.Accepted),
                        this.Command.UserConfig);
                }

                if (summary.RejectedPayments.Count() > 0)
                {
                    this.DispatchEvent(
                        this.Command.Identification,
                        new OrderPaymentsChangedEvent(
                            summary.OrderId,
                            summary.RejectedPayments,
                            PaymentStatuses.Rejected),
                        this.Command.UserConfig);
                }
            }
        }

        /// <summary>
        /// The returned summaries are rebuilt from the payment engine's results, not copied from
        /// the input summaries.
        /// </summary>
        private async Task<IEnumerable<OrderStatusSummary>> UpdateStore(IEnumerable<IStatusReport> statusReports, IEnumerable<OrderStatusSummary> summaries)
        {
            var processedSummaries = new List<OrderStatusSummary>();

            // On cancellation an empty list is returned before anything is stored, marked or
            // committed.
            if (this.Token.IsCancellationRequested)
            {
                return processedSummaries;
            }

            var statusReportEngine = EngineProvider.Get<IStatusReportEngine>();
            var paymentsEngine = EngineProvider.Get<IPaymentEngine>();

            // The reports are stored before any payment status changes, so a failure in the second
            // chunking pass leaves the reports added but uncommitted.
            await statusReports.ToObservable()
                .ChunkifyAndDispatchProgression(this.Completion, reports => statusReportEngine.AddStatusReports(this.Command.UserConfig, reports.ToArray()), this.Token);

            await summaries.ToObservable()
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    (summariesChunk) =>
                    {
                        foreach (var summary in summariesChunk)
                        {
                            // The arrays returned by the engine replace the summary's lists, so
                            // events carry what the engine reports rather than what the reports
                            // claimed.
                            var acceptedPayments = paymentsEngine.SetPaymentsAccepted(this.Command.UserConfig, summary.OrderId, summary.AcceptedPayments.ToArray());
                            var rejectedPayments = paymentsEngine.SetPaymentsRejected(this.Command.UserConfig, summary.OrderId, summary.RejectedPayments.ToArray());

                            // The lambda appends to the captured list, which fills as the chunks
                            // are processed.
                            processedSummaries.Add(new OrderStatusSummary(summary.OrderId, acceptedPayments, rejectedPayments));
                        }
                    },
                    this.Token);

            // The temporary files are deleted after both passes and before the commit.
            EngineProvider.Get<ITemporaryFilesFolder>().DeleteAllFiles(this.Command.UserConfig);

            await EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Update status of transmitted payments").ConfigureAwait(false);

            return processedSummaries;
        }
    }
}
