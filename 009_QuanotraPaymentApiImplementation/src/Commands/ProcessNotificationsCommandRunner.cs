/*
 * Turns notification files into executed payments. ProcessNotifications classifies the input files
 * against every stored payment file definition, parses them into per-order reports, sets the
 * progress total to the report count and warns about unsupported files. UpdateStore then marks
 * each report's payments as executed and rebuilds the reports from what the engine actually
 * changed. It then empties the temporary files folder and commits. Run dispatches an
 * OrderPaymentsChangedEvent for each rebuilt report that still lists payments.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class ProcessNotificationsCommandRunner : CommandRunner<ProcessNotificationsCommand>
    {
        public override async Task Run()
        {
            // Parsing runs before any cancellation check, so a cancelled command still classifies
            // and parses all files.
            var processedReports = ProcessNotifications();

            var updatedReports = await UpdateStore(processedReports).ConfigureAwait(false);

            // An empty list means either cancellation before the store update or no reports at
            // all.
            if (updatedReports.Count() > 0)
            {
                DispatchEvents(updatedReports);
            }

            Logger.WriteLine(Command.UserConfig, $"Api::CommandProcessor - Processing of notifications correctly executed");
        }

        private IEnumerable<Model.Notification.INotificationReport> ProcessNotifications()
        {
            var files = GetInputFiles();

            var paymentFileDefinitions = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().GetAllPaymentFileDefinitions(Command.UserConfig).ToEnumerable();

            var classifier = Base.InterfaceProvider.Provide<Business.Notification.INotificationClassifier>();
            var classifiedFiles = classifier.Classify(Command.UserConfig, files, paymentFileDefinitions);

            var parser = Base.InterfaceProvider.Provide<Business.Notification.INotificationParser>();
            var processedReports = parser.Parse(Command.UserConfig, classifiedFiles);

            // There is one progress operation per report, matching the per-report loop in
            // UpdateStore.
            this.Completion.SetTotalOperations(processedReports.Count());

            // Dispatch warnings for the ignored (unsupported) files
            Helpers.FilesHelper.Instance.DispatchIgnoredFiles(DispatchWarning, Command, classifiedFiles.UnsupportedFiles);

            return processedReports;
        }

        private void DispatchEvents(IEnumerable<Model.Notification.INotificationReport> reports)
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            foreach (var report in reports)
            {
                // A report for which SetPaymentsExecuted returned nothing carries an empty list
                // and produces no event.
                if (report.ExecutedPayments.Count() > 0)
                {
                    DispatchEvent
                    (
                        Command.Identification,
                        new OrderPaymentsChangedEvent
                        (
                            report.OrderId,
                            report.ExecutedPayments,
                            Engine.Payment.PaymentStatuses.Executed
                        ),
                        Command.UserConfig
                    );
                }
            }
        }

        private async Task<IEnumerable<Model.Notification.INotificationReport>> UpdateStore
        (
            IEnumerable<Model.Notification.INotificationReport> reports
        )
        {
            var notificationReportFactory = Base.InterfaceProvider.Provide<Model.Notification.Factories.INotificationReportFactory>();

            var processedReports = new List<Model.Notification.INotificationReport>();

            // When cancelled, nothing is marked, the temporary files stay, nothing is committed,
            // and an empty list is returned.
            if (!this.Token.IsCancellationRequested)
            {
                var engine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();

                await reports.ToObservable()
                    .ChunkifyAndDispatchProgression(this.Completion, reportsChunk =>
                    {
                        foreach (var report in reportsChunk)
                        {
                            // The rebuilt report keeps only the payments this call returns, so the
                            // events reflect store changes rather than the parsed content.
                            var processedPayments = engine.SetPaymentsExecuted
                            (
                                Command.UserConfig,
                                report.OrderId,
                                report.ExecutedPayments.ToArray()
                            );

                            processedReports.Add(notificationReportFactory.Create(report.OrderId, processedPayments));
                        }
                    }, this.Token, 0);

                // Remove all files in the TFF (they are no more usefull)
                this.EngineProvider.Get<Engine.Tff.ITemporaryFilesFolder>()
                    .DeleteAllFiles(Command.UserConfig);

                // One commit covers every report's status change and the folder cleanup.
                await this.EngineProvider.Get<Engine.ICommitEngine>()
                    .ApplyChanges(Command.UserConfig, "Set as Executed some transmitted payments")
                    .ConfigureAwait(false);
            }

            return processedReports;
        }
    }
}
