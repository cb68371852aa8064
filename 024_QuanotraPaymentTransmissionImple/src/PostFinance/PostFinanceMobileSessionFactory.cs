/*
 * Converts a mobile session to JSON and back. CreateFromJson yields the concrete
 * PostFinanceMobileSession that MobileLoginPhase2 casts to. It binds the JSON value through the
 * constructor parameter tempSessionId, whose name matches TempSessionId.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using Quanotra.Payment.Base.Utils;
    using Newtonsoft.Json;
    using PostFinance = Quanotra.Payment.Transmission.PostFinance;

    internal class PostFinanceMobileSessionFactory : PostFinance.IPostFinanceMobileSessionFactory
    {
        public PostFinance.IPostFinanceMobileSession CreateFromJson(string sessionJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceMobileSession>(sessionJson);
        }

        public string ExportToJson(PostFinance.IPostFinanceMobileSession session)
        {
            return JsonConvert.SerializeObject(session);
        }
    }
}
