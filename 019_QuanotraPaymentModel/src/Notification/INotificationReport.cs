/*
 * Pairs one order id with the identifiers of the payments executed for it.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Notification
{
    public interface INotificationReport
    {
        Guid OrderId { get; }

        IEnumerable<string> ExecutedPayments { get; }
    }
}
