/*
 * Event of type LoginSession that carries the login session object passed to its constructor.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Transmission.Login;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class LoginSessionEvent : Event
    {
        public LoginSessionEvent(ILoginSession session) : base(EventTypes.LoginSession)
        {
            this.Session = session;
        }

        public ILoginSession Session { get; }
    }
}
