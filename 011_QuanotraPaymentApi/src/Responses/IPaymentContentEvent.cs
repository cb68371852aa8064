/*
 * Event contract pairing one atomic payment with its engine queue status, both exposed read-only
 * to consumers of the event.
 */
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Dta;


namespace Quanotra.Payment.Api.Responses
{
    public interface IPaymentContentEvent : IEvent
    {
        Quanotra.Payment.Engine.Queues.PaymentStatuses PaymentStatus { get; }

        Quanotra.Payment.Model.Payment.IAtomicPayment PaymentContent { get; }
    }
}
