/*
 * Flux event that names only a flux type. Its command, events and warnings are all null.
 */
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class UnsubscribedFluxEvent : FluxEvent
    {
        public UnsubscribedFluxEvent(FluxTypes fluxType) : base(fluxType, null, null, null)
        {
        }
    }
}
