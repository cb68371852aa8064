/*
 * Event response type carrying a sequence of status reports from the model layer.
 */
using Quanotra.Payment.Model.StatusReport;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IPaymentStatusReportsEvent : IEvent
	{
		IEnumerable<IStatusReport> StatusReports { get; }
	}
}
