using System;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// An exception thrown for a format error.
    /// </summary>
    public class XmlFormatException : BillingException
    {
        /// <summary>
        /// This message is a header added to the exception.
        /// </summary>
        public const string XmlHeaderMessage = "Xml Format Exception";

        /// <summary>
        /// Constructor of the custom XmlFormat exception.
        /// </summary>
        /// <param name="handler">The handler passed in argument is used as a template to set
        /// Message and UserMessage. To modify the message, create a new ErrorHandler using
        /// the current handler as an argument and specify the new parameters to overwrite in
        /// the new object.</param>
        /// <param name="element">The element currently processed with error.</param>
        public XmlFormatException(ErrorHandler handler, string element) : 
            base(new ErrorHandler(handler.Code, XmlHeaderMessage + Environment.NewLine + handler.Message, handler.UserMessage), 
                $"Element: '{element}'", handler.UserMessage.Get(element))
        {
        }
    }
}
