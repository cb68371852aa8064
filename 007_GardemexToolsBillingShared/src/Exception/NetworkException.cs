using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// An exception occurring for a network error.
    /// </summary>
    public class NetworkException : BillingException
    {
        /// <summary>
        /// Constructor of the NetworkException.
        /// </summary>
        /// <param name="message">The low-level message returns by the underlines modules (generally .NET).</param>
        /// <param name="userMessage">The user message generally computed in the underlying methods.</param>
        public NetworkException(string message, string userMessage)
            : base(ErrorHandlers.NetworkError, message, userMessage)
        {
        }
    }
}
