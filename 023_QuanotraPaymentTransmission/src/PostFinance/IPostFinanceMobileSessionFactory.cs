/*
 * Adds no members; IJsonSerializable gives JSON conversion of mobile sessions.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Transmission.PostFinance
{
  public interface IPostFinanceMobileSessionFactory : IJsonSerializable<IPostFinanceMobileSession>
  {
  }
}
