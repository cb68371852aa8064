/*
 * Builds IPostFinanceCredentials from its three strings in one call, and also takes on
 * IJsonSerializable for that type.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Account.Factories
{
    public interface IPostFinanceCredentialsFactory : IJsonSerializable<IPostFinanceCredentials>
    {
        IPostFinanceCredentials Create(string eFinanceNumber, string user, string password);
    }
}
