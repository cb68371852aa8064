namespace Quanotra.Payment.Transmission.Implementation.Login
{
    using Newtonsoft.Json;
    using Quanotra.Payment.Transmission.Login;
    using Quanotra.Payment.Transmission.Implementation.PostFinance;

    /// <summary>
    /// Rebuilds the session the client echoes back as a PostFinanceLoginSession, the type that
    /// Transmitter casts to.
    /// </summary>
    internal class LoginSessionFactory : ILoginSessionFactory
    {
        public ILoginSession CreateFromJson(string sessionJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceLoginSession>(sessionJson);
        }

        public string ExportToJson(ILoginSession session)
        {
            return JsonConvert.SerializeObject(session);
        }
    }
}
