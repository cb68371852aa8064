using System;
using System.Configuration;
using static System.Text.Encoding;
using static System.Convert;
using Gardemex.Tools.Billing.Shared.Network;

namespace Gardemex.Tools.Billing.Factoring.Fis.Engine
{
    public sealed class FisClient : ServiceWebClient
    {
        private const string ModeTest = "test";
        private const string ModeProduction = "production";

        /// <summary>
        /// Uploads FIS invoice to SWISSPOST FIS server in base64 format.
        /// </summary>
        /// <param name="data">The data for FIS invoice, a factoring entry.</param>
        /// <param name="mode">The value that indicates the server name to use.</param>
        /// <returns>FIS status text from the server.</returns>
        public string Upload(string data, string mode)
        {
            // The payload is base64 of the UTF-8 bytes of the XML, and that ASCII text is itself
            // sent as UTF-8 bytes.
            var text = ToBase64String(UTF8.GetBytes(data));
            var queryText = UTF8.GetBytes(text);
            var uri = GetServiceUri(mode);
            var responseContent = Send(uri, queryText, "utf-8");

            // The server may answer in base64 or in plain text, so a failed decode falls back to
            // the raw response.
            try
            {
                return UTF8.GetString(FromBase64String(responseContent));
            }
            catch (FormatException)
            {
                return responseContent;
            }
        }

        private static string GetServiceUri(string mode)
        {
            // Mode is matched without regard to case, so "Test" and "TEST" both select the test
            // server.
            switch (mode.ToLowerInvariant())
            {
                case ModeTest:
                    return ConfigurationManager.AppSettings["FisTestUrl"] ?? "https://service-test.swisspost.ch/FisInterfaceSvc/DebtClaimDeliveryRequest.aspx";

                case ModeProduction:
                    return ConfigurationManager.AppSettings["FisProductionUrl"] ?? "https://service.swisspost.ch/FisInterfaceSvc/DebtClaimDeliveryRequest.aspx";

                default:
                    // Any mode other than test or production stops here before anything is sent.
                    throw new ArgumentException("Invalid mode specified.");
            }
        }
    }
}
