/*
 * Event of type PostFinanceChallenge that carries the PostFinance login challenge object passed to
 * its constructor.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Transmission.PostFinance;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class PostFinanceChallengeEvent : Event
    {
        public PostFinanceChallengeEvent(IPostFinanceLoginChallenge challenge) : base(EventTypes.PostFinanceChallenge)
        {
            this.Challenge = challenge;
        }

        public IPostFinanceLoginChallenge Challenge { get; }
    }
}
