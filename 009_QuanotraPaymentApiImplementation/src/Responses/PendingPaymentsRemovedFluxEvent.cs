/*
 * Event naming, by identification only, the pending payments that were removed, sent on the
 * Boarding flux as PendingPaymentsRemoved; unlike the added event it carries no payment objects.
 */
using Quanotra.Payment.Api.Responses;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class PendingPaymentsRemovedFluxEvent : FluxEvent, IPendingPaymentsRemovedFluxEvent
    {
        public PendingPaymentsRemovedFluxEvent(IEnumerable<string> paymentsIdentifications) : base(FluxTypes.Boarding, FluxEventTypes.PendingPaymentsRemoved)
        {
            this.PaymentsIdentifications = paymentsIdentifications;
        }

        public IEnumerable<string> PaymentsIdentifications { get; }
    }
}
