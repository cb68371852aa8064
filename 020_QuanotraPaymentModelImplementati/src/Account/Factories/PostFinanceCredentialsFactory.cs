/*
 * Creates PostFinanceCredentials and round-trips them through JSON with default Json.NET settings.
 * Reading binds the JSON fields to the constructor parameters eFinanceNumber, user and password by
 * name.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Account.Factories;
using Newtonsoft.Json;

namespace Quanotra.Payment.Model.Implementation.Account.Factories
{
    class PostFinanceCredentialsFactory : IPostFinanceCredentialsFactory, IJsonSerializable<IPostFinanceCredentials>
    {
        public IPostFinanceCredentials Create(string eFinanceNumber, string user, string password)
        {
            return new PostFinanceCredentials(eFinanceNumber, user, password);
        }

        public IPostFinanceCredentials CreateFromJson(string credentialsJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceCredentials>(credentialsJson);
        }

        /// <summary>
        /// Serializes every public property of the credentials, including Password.
        /// </summary>
        public string ExportToJson(IPostFinanceCredentials credentials)
        {
            return JsonConvert.SerializeObject(credentials);
        }
    }
}
