/*
 * Streams the status reports of chosen payments in one order to the caller in chunks.
 * DispatchStatusReports maps each requested payment id through GetPaymentStatusReport and drops
 * ids with no report. It sends the rest as PaymentStatusReportsEvent chunks, and Run logs success
 * afterwards.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.StatusReport;
using Quanotra.Payment.Model.StatusReport;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetStatusReportsCommandRunner
        : CommandRunner<GetStatusReportsCommand>
    {
        public override async Task Run()
        {
            await this.DispatchStatusReports().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of status reports correctly executed");
        }

        private async Task DispatchStatusReports()
        {
            // An unset Range falls back to Completion.DefaultRetrievingItemsRange.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : Completion.DefaultRetrievingItemsRange;
            // The total counts every requested id, including ids whose report is absent and gets
            // filtered out below. For five ids with two missing reports, the total is 5 while
            // three reports are sent.
            Completion.SetTotalOperations(this.Command.PaymentsIds.Count());
            await this.Command.PaymentsIds.ToObservable()
                .Select(paymentId => GetPaymentStatusReport(paymentId))
                .Where(report => report != null)
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    chunk => this.DispatchEvent(
                        this.Command.Identification,
                        new PaymentStatusReportsEvent(chunk),
                        this.Command.UserConfig),
                    this.Token,
                    range)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Looks up one payment's report in the command's single order. It checks existence first
        /// and returns null instead of reading a report that is not there. An unset FromArchive
        /// counts as false, and the engine is fetched anew for each id.
        /// </summary>
        private IStatusReport GetPaymentStatusReport(string paymentId)
        {
            var engine = EngineProvider.Get<IStatusReportEngine>();
            bool fromArchive = this.Command.FromArchive.HasValue ? this.Command.FromArchive.Value : false;
            if (engine.StatusReportExists(this.Command.UserConfig, fromArchive, this.Command.OrderId, paymentId))
            {
                return engine.GetStatusReport(
                    this.Command.UserConfig,
                    fromArchive,
                    this.Command.OrderId,
                    paymentId);
            }
            else
            {
                return null;
            }
        }
    }
}
