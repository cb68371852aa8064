/*
 * Event of type PaymentStatusReports that carries a sequence of status reports. Its identification
 * and type come from the Event base class.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.StatusReport;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class PaymentStatusReportsEvent : Event
    {
        public PaymentStatusReportsEvent(IEnumerable<IStatusReport> statusReports) : base(EventTypes.PaymentStatusReports)
        {
            this.StatusReports = statusReports;
        }

        public IEnumerable<IStatusReport> StatusReports { get; }
    }
}
