/*
 * Event of type MobileSession that carries a PostFinance mobile session object, stored as passed
 * in.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Transmission.PostFinance;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class MobileSessionEvent : Event
    {
        public MobileSessionEvent(IPostFinanceMobileSession session) : base(EventTypes.MobileSession)
        {
            this.Session = session;
        }

        public IPostFinanceMobileSession Session { get; }
    }
}
