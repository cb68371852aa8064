namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using System.Configuration;

    /// <summary>
    /// Base address of the PostFinance e-finance software interface. The appSettings key
    /// PostFinanceUrl in the program's .config replaces it, e.g. to reach a test server.
    /// </summary>
    internal static class PostFinanceUrls
    {
        public static string BaseUrl
        {
            get
            {
                return ConfigurationManager.AppSettings["PostFinanceUrl"] ?? "https://www.postfinance.ch/ap/ba/ef/fsw/";
            }
        }
    }
}
