/*
 * Adds no members; JSON conversion of challenges comes from IJsonSerializable.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Transmission.PostFinance
{
  public interface IPostFinanceLoginChallengeFactory : IJsonSerializable<IPostFinanceLoginChallenge>
  {
  }
}
