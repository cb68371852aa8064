/*
 * Pairs a flux type with the event it carries, both set once in the constructor and read-only
 * afterwards.
 */
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Responses
{
	class Flux : IFlux
	{
		public Flux(FluxTypes type, IEvent evt)
		{
			this.Type = type;
			this.Event = evt;
		}

		public FluxTypes Type { get; }

		public IEvent Event { get; }
	}
}
