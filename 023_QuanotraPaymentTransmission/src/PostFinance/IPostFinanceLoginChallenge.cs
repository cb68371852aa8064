/*
 * Exposes the challenge string that LoginPhase1 returns and LoginPhase2 takes back.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Transmission.PostFinance
{
  public interface IPostFinanceLoginChallenge
  {
    string Challenge { get; }
  }
}
