/*
 * Event of type MigrationPercentage that carries a progress value as a double, which the
 * constructor stores as given.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Types;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class MigrationPercentageEvent : Event
    {
        public MigrationPercentageEvent(double percentage) : base(EventTypes.MigrationPercentage)
        {
            this.Percentage = percentage;
        }

        public double Percentage { get; }
    }
}
