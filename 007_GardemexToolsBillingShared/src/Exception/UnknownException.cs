using System;
using Gardemex.Tools.Billing.Shared.Core;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// An exception which log the global Exception.
    /// </summary>
    public class UnknownException : BillingException
    {
        /// <summary>
        /// Constructor of the custom UnknownException.
        /// </summary>
        /// <param name="message">Description of the error.</param>
        /// <param name="innerException">The underlying exception.</param>
        public UnknownException(string message, System.Exception innerException)
            : base(ErrorHandlers.UnknownError, message, ErrorHandlers.UnknownError.UserMessage.Get(), innerException)
        {
        }
    }
}
