/*
 * Event carrying the full IAtomicPayment objects that became pending, not only their
 * identifications, sent on the Boarding flux as PendingPaymentsAdded.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class PendingPaymentsAddedFluxEvent : FluxEvent, IPendingPaymentsAddedFluxEvent
    {
        public PendingPaymentsAddedFluxEvent(IEnumerable<IAtomicPayment> payments) : base(FluxTypes.Boarding, FluxEventTypes.PendingPaymentsAdded)
        {
            this.Payments = payments;
        }

        public IEnumerable<IAtomicPayment> Payments { get; }
    }
}
