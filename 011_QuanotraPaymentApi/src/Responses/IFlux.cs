/*
 * Pairs a flux type with the event it carries, both read-only.
 */
namespace Quanotra.Payment.Api.Responses
{
    public interface IFlux
    {
        FluxTypes Type { get; }
        IEvent Event { get; }
    }
}
