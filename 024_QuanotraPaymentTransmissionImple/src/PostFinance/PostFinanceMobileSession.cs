/*
 * Holds the temporary session id from MobileLoginPhase1, which MobileLoginPhase2 posts back to
 * obtain the real session.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using Quanotra.Payment.Transmission.PostFinance;

    internal class PostFinanceMobileSession : IPostFinanceMobileSession
    {
        public PostFinanceMobileSession(string tempSessionId)
        {
            this.TempSessionId = tempSessionId;
        }

        public string TempSessionId { get; }
    }
}
