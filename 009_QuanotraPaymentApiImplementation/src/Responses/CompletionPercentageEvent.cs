/*
 * Event of type CompletionPercentage that carries a progress value as a double, which the
 * constructor stores as given.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Types;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class CompletionPercentageEvent : Event
    {
        public CompletionPercentageEvent(double percentage) : base(EventTypes.CompletionPercentage)
        {
            this.Percentage = percentage;
        }

        public double Percentage { get; }
    }
}
