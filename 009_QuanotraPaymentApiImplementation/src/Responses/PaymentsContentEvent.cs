/*
 * Event of type PaymentsContent that carries a sequence of atomic payments together with a single
 * status. That one status applies to the whole sequence, not to each payment separately.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class PaymentsContentEvent : Event
    {
        public PaymentsContentEvent(PaymentStatuses status, IEnumerable<IAtomicPayment> payments) : base(EventTypes.PaymentsContent)
        {
            this.Status = status;
            this.Payments = payments;
        }

        public PaymentStatuses Status { get; }

        public IEnumerable<IAtomicPayment> Payments { get; }
    }
}
