/*
 * Event response type reporting progress as a double percentage.
 */
namespace Quanotra.Payment.Api.Responses
{
	public interface ICompletionPercentageEvent : IEvent
	{
		double Percentage { get; }
	}
}
