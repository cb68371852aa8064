/*
 * Converts a login challenge to JSON and back. CreateFromJson yields the concrete
 * PostFinanceLoginChallenge that LoginPhase2 casts to. It binds the JSON values through the
 * constructor parameters, whose names match the properties.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using Quanotra.Payment.Base.Utils;
    using Newtonsoft.Json;
    using PostFinance = Quanotra.Payment.Transmission.PostFinance;

    internal class PostFinanceLoginChallengeFactory : PostFinance.IPostFinanceLoginChallengeFactory
    {
        public PostFinance.IPostFinanceLoginChallenge CreateFromJson(string challengeJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceLoginChallenge>(challengeJson);
        }

        public string ExportToJson(PostFinance.IPostFinanceLoginChallenge challenge)
        {
            return JsonConvert.SerializeObject(challenge);
        }
    }
}
