using System;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// This is the generic custom exception.
    /// </summary>
    public class BillingException : System.Exception
    {
        /// <summary>
        /// This message is a header added to the exception.
        /// </summary>
        public const string HeaderMessage = "Billing Exception";

        /// <summary>
        /// This message is a footer added to the exception.
        /// </summary>
        public const string FooterMessage = "End of Billing Exception";

        /// <summary>
        /// This default holds only until the constructor assigns the handler passed in.
        /// </summary>
        public Core.ErrorHandler Error = Core.ErrorHandlers.UnknownError;
        public string UserMessage;

        /// <summary>
        /// Constructor of the BillingException.
        /// </summary>
        /// <param name="handler">The error handler.</param>
        /// <param name="message">More description about the error.</param>
        /// <param name="userMessage">A message targeted to final user.</param>
        /// <param name="innerException">Optional, the precedent exception.</param>
        public BillingException(Core.ErrorHandler handler, string message, string userMessage, System.Exception innerException = null)
            : base(HeaderMessage + Environment.NewLine + handler.Message + Environment.NewLine + message +
                   Environment.NewLine + FooterMessage, innerException)
        {
            // Exception.Message has the header, the handler message, the detail and the footer,
            // each on its own line.
            Error = handler;
            // The user message is text already resolved in the current language, so a later
            // language change does not update it.
            UserMessage = userMessage;
        }
    }
}
