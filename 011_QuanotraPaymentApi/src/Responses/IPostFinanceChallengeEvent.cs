/*
 * Event response type carrying a login challenge object from transmission.
 */
using Quanotra.Payment.Transmission.PostFinance;

namespace Quanotra.Payment.Api.Responses
{
	public interface IPostFinanceChallengeEvent : IEvent
	{
		IPostFinanceLoginChallenge Challenge { get; }
	}
}
