/*
 * Holds the challenge text and temporary session id returned by the first password login step;
 * LoginPhase2 sends the temporary id back with the passcode.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using Quanotra.Payment.Transmission.PostFinance;

    internal class PostFinanceLoginChallenge : IPostFinanceLoginChallenge
    {
        public PostFinanceLoginChallenge(string challenge, string temporarySessionId)
        {
            this.Challenge = challenge;
            this.TemporarySessionId = temporarySessionId;
        }

        public string Challenge { get; }
        public string TemporarySessionId { get; }
    }
}
