/*
 * Builds a NotificationReport from an order id and the executed payment identifiers, passing both
 * through unchanged; there is no JSON support here.
 */
using Quanotra.Payment.Model.Notification;
using Quanotra.Payment.Model.Notification.Factories;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Implementation.Notification.Factories
{
    class NotificationReportFactory : INotificationReportFactory
    {
        public INotificationReport Create(Guid orderId, IEnumerable<string> executedPayments)
        {
            return new NotificationReport(orderId, executedPayments);
        }
    }
}
