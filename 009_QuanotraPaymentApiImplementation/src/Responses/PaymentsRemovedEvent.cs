/*
 * Immutable event that lists the identifications of removed payments and passes the
 * PaymentsRemoved event type to the Event base constructor.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    sealed class PaymentsRemovedEvent : Event, IPaymentsRemovedEvent
    {
        public PaymentsRemovedEvent(IEnumerable<string> paymentsIdentifications)
		    : base(EventTypes.PaymentsRemoved)
	    {
		    // Only the reference is kept, so later changes to a mutable source collection show
		    // through this property.
		    this.PaymentsIdentifications = paymentsIdentifications;
	    }

        public IEnumerable<string> PaymentsIdentifications { get; }
    }
}
