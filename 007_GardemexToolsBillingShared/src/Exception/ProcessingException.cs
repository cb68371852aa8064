using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// An exception occurring when the xmlSigner fails or
    /// some other problem has occurred.
    /// </summary>
    public class ProcessingException : BillingException
    {
        /// <summary>
        /// Constructor of the custom ProcessingException.
        /// </summary>
        /// <param name="message">Description of the error.</param>
        /// <param name="userMessage">A message targeted to final user.</param>
        public ProcessingException(string message, string userMessage)
            : base(ErrorHandlers.ProcessingError, message, userMessage)
        {
        }
    }
}
