/*
 * Holds the session id from the second login step and marks the session as
 * ServerDestinations.PostFinance, which Transmitter reads to route every call.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using Quanotra.Payment.Transmission.Implementation.Login;
    using Quanotra.Payment.Transmission.Login;

    internal class PostFinanceLoginSession : LoginSession, ILoginSession
    {
        public PostFinanceLoginSession(string sessionId) : base(ServerDestinations.PostFinance)
        {
            this.SessionId = sessionId;
        }

        public string SessionId { get; }
    }
}
