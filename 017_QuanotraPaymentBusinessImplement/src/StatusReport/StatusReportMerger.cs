/*
 * Combines status reports that share a payment identification into one report per payment. Reports
 * are grouped, their type is resolved by GetFinalType, and their messages and fields are united
 * without duplicates before the factory creates the merged report.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Business.Implementation.StatusReport
{
    internal class StatusReportMerger
    {
        public static IEnumerable<IStatusReport> Merge(IUserConfig config, IEnumerable<IStatusReport> statusReports)
        {
            // ToList forces the merge at once, so an ArgumentException from GetFinalType is thrown
            // inside this call rather than later, when the result is read.
            return statusReports.GroupByPaymentId()
                .Select(statusReportGrouped => FuseStatusReportMessages(statusReportGrouped)).ToList();
        }

        /// <summary>
        /// Takes the statusReports PaymentId group as input and return a merged statusReport
        /// </summary>
        /// <param name="statusReports"></param>
        /// <returns></returns>
        private static IStatusReport FuseStatusReportMessages(IGrouping<string, IStatusReport> statusReports)
        {
            var finalType = GetFinalType(statusReports);
            
            // GroupBy never yields an empty group, so the first report's OrderId is always taken;
            // if reports of one payment carry different OrderId values, only the first is kept.
            var orderId = statusReports.Count() > 0 ? statusReports.ElementAt(0).OrderId : default(Guid);
            // Messages are deduplicated by code and information, fields by exact string equality.
            return InterfaceProvider.Provide<IStatusReportFactory>().Create(orderId, statusReports.Key, finalType,
                statusReports.SelectMany(sr => sr.Messages).MakeDistinctMessages(),
                statusReports.SelectMany(sr => sr.Fields).Distinct());
        }

        /// <summary>
        /// Precedence is Changed, then Rejected, then Accepted. A group with one
        /// Rejected and several Accepted reports therefore ends as Rejected.
        /// </summary>
        private static StatusReportTypes GetFinalType(IGrouping<string, IStatusReport> statusReports)
        {
            var finalType = StatusReportTypes.Accepted;
            var isStatusReportChanged = statusReports.Any((n) => n.Type == StatusReportTypes.Changed);
            var isStatusReportRejected = statusReports.Any((n) => n.Type == StatusReportTypes.Rejected);

            // Changed and Rejected together have no valid outcome for one payment, and the
            // exception stops the whole merge.
            if (isStatusReportChanged && isStatusReportRejected)
            {
                throw new System.ArgumentException(
                    "StatusReport messages of the same payment cannot be both accepted with change and rejected");
            }

            if (isStatusReportChanged)
            {
                finalType = StatusReportTypes.Changed;
            }
            else if (isStatusReportRejected)
            {
                finalType = StatusReportTypes.Rejected;
            }
            return finalType;
        }
    }
}
