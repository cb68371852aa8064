/*
 * Groups status reports by order id and yields one OrderStatusSummary per order, placing each
 * payment identification in its accepted or rejected list by report type. Summaries are produced
 * lazily, so nothing is grouped until the caller enumerates the result.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.StatusReport;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands.Helpers
{
	internal class StatusReportsHelper
	{
		public static StatusReportsHelper Instance
		{
			get
			{
				if (StatusReportsHelper.instance == null)
				{
					StatusReportsHelper.instance = new StatusReportsHelper();
				}
				return StatusReportsHelper.instance;
			}
		}

		private StatusReportsHelper()
		{
		}

		public IEnumerable<OrderStatusSummary> GetOrderStatusSummaries(IUserConfig config, IEnumerable<IStatusReport> statusReports)
		{
			// Groups follow the order in which each order id first appears, e.g. reports for A, B,
			// A yield summary A with two reports, then B.
			var statusReportsByOrder = statusReports.GroupBy(sr => sr.OrderId);

			foreach (var statusReportsForOrder in statusReportsByOrder)
			{
				var summary = new OrderStatusSummary(statusReportsForOrder.Key);

				foreach (var statusReport in statusReportsForOrder)
				{
					switch (statusReport.Type)
					{
						case StatusReportTypes.Accepted:
						// Reports of type Changed are counted as accepted. Other types not listed
						// here are ignored, and the summary is still returned even if it stays
						// empty.
						case StatusReportTypes.Changed:
							summary.AddAcceptedPayments(statusReport.PaymentIdentification);
							break;

						case StatusReportTypes.Rejected:
							summary.AddRejectedPayments(statusReport.PaymentIdentification);
							break;
					}
				}

				yield return summary;
			}
		}

		static StatusReportsHelper instance;
	}
}
