/*
 * Builds PostFinance credentials from three strings and also inherits IJsonSerializable for
 * ILoginCredentials.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Transmission.Login
{
  public interface ILoginCredentialsFactory : IJsonSerializable<ILoginCredentials>
  {
    ILoginCredentials CreatePostFinanceCredentials(
      string eFinanceNumber,
      string userId,
      string password);
  }
}
