/*
 * Event contract applying one shared queue status to a whole batch of payments, each identified by
 * string.
 */
using System;


namespace Quanotra.Payment.Api.Responses
{
    public interface IPaymentsStatusEvent : IEvent
    {
        Quanotra.Payment.Engine.Queues.PaymentStatuses PaymentStatus { get; }
        System.Collections.Generic.IEnumerable<System.String> PaymentsIdentifications { get; }
    }
}
