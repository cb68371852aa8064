/*
 * Creates PostFinance credentials and converts them to and from JSON with Json.NET; every
 * credentials object read back is built as PostFinanceLoginCredentials.
 */
namespace Quanotra.Payment.Transmission.Implementation.Login
{
    using Newtonsoft.Json;
    using Quanotra.Payment.Transmission.Login;
    using Quanotra.Payment.Transmission.Implementation.PostFinance;

    internal class LoginCredentialsFactory : ILoginCredentialsFactory
    {
        public ILoginCredentials CreatePostFinanceCredentials(string eFinanceNumber, string userId, string password)
        {
            return new PostFinanceLoginCredentials(eFinanceNumber, userId, password);
        }

        public ILoginCredentials CreateFromJson(string credentialsJson)
        {
            // Whatever the JSON holds, it is read as PostFinanceLoginCredentials, the only type
            // this factory creates.
            return JsonConvert.DeserializeObject<PostFinanceLoginCredentials>(credentialsJson);
        }

        public string ExportToJson(ILoginCredentials credentials)
        {
            // Json.NET writes the object's runtime type, not the interface.
            return JsonConvert.SerializeObject(credentials);
        }
    }
}
