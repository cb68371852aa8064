/*
 * Links an order id to its executed payments. The sequence reference is kept as given, so a lazy
 * sequence is re-evaluated each time ExecutedPayments is enumerated.
 */
using Quanotra.Payment.Model.Notification;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Implementation.Notification
{
    class NotificationReport : INotificationReport
    {
        public NotificationReport(Guid orderId, IEnumerable<string> executedPayments)
        {
            this.OrderId = orderId;
            this.ExecutedPayments = executedPayments;
        }

        public Guid OrderId { get; }
        public IEnumerable<string> ExecutedPayments { get; }
    }
}
