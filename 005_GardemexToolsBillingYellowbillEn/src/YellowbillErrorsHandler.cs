/*
 * Turns a raw server response into a user message. The text inside its faultstring element is
 * compared with known fault texts for an unauthorised token or a missing username. Any other text,
 * or a response with no faultstring, gives the generic Yellowbill message carrying the whole
 * response.
 */
using System.Text.RegularExpressions;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Yellowbill.Engine
{
    public class YellowbillErrorsHandler
    {
        private static Regex FaultStringPattern = new Regex("<faultstring>(.+)</faultstring>");

        public static string GetUserErrorMsgOnServerResponse(string response)
        {
            var match = FaultStringPattern.Match(response);
            
            if (match.Success)
            {
                var faultString = match.Groups[1].Value;

                switch (faultString)
                {
                    case "The security token could not be authenticated or authorized":
                        return UserMessages.UserNotAuthorizedMsg.Get();
                    case "Value cannot be null.\r\nParameter name: username":
                        return UserMessages.UsernameMissingMsg.Get();
                    default:
                        return UserMessages.UnknownYellowbillMsg.Get(response);
                }
            }
            else
            {
                return UserMessages.UnknownYellowbillMsg.Get(response);
            }
        }
    }
    
}
