/*
 * Builds an INotificationReport from an order id and the identifiers of its executed payments.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Notification.Factories
{
    public interface INotificationReportFactory
    {
        INotificationReport Create(Guid orderId, IEnumerable<string> executedPayments);
    }
}
