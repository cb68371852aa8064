/*
 * Immutable event that names the flux type that was unsubscribed from and passes
 * UnsubscribedFromFlux to the Event base constructor.
 */
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Responses
{
	sealed class UnsubscribedFromFluxEvent : Event, IUnsubscribedFromFluxEvent
	{
		public UnsubscribedFromFluxEvent(FluxTypes flux)
			: base(EventTypes.UnsubscribedFromFlux)
		{
			this.Flux = flux;
		}

		public FluxTypes Flux { get; }
	}
}
