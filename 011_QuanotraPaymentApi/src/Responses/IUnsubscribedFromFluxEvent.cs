/*
 * Event contract naming the flux type that an unsubscription refers to.
 */
namespace Quanotra.Payment.Api.Responses
{
    public interface IUnsubscribedFromFluxEvent : IEvent
    {
        FluxTypes Flux { get; }
    }
}
