/*
 * Declares two-step logins. Phase 1 turns credentials into a challenge, or into a pending session
 * for mobile, and phase 2 consumes that object to produce an ILoginSession.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Transmission.Login;
using Quanotra.Payment.Transmission.PostFinance;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Transmission
{
  public interface IPostFinanceSigner
  {
    Task<IPostFinanceLoginChallenge> LoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token);

    /// <summary>
    /// Needs the challenge that LoginPhase1 returned plus a passcode supplied between the two
    /// calls.
    /// </summary>
    Task<ILoginSession> LoginPhase2(
      IUserConfig config,
      IPostFinanceLoginChallenge loginChallenge,
      string passcode,
      CancellationToken token);

    Task<IPostFinanceMobileSession> MobileLoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token);

    Task<ILoginSession> MobileLoginPhase2(
      IUserConfig config,
      IPostFinanceMobileSession mobileSession,
      CancellationToken token);
  }
}
