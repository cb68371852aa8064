/*
 * Describes the status of one payment within an order.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.StatusReport
{
    public interface IStatusReport
    {
        Guid OrderId { get; }

        string PaymentIdentification { get; }

        /// <summary>
        /// The type is one of Accepted, Rejected or Changed.
        /// </summary>
        StatusReportTypes Type { get; }

        IEnumerable<IStatusReportMessage> Messages { get; }

        IEnumerable<string> Fields { get; }
    }
}
