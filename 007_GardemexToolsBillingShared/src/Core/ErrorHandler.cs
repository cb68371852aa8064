namespace Gardemex.Tools.Billing.Shared.Core
{
    using Gardemex.Tools.Billing.Shared.Messages;

    /// <summary>
    /// This class holds a message developer and a user message.
    /// </summary>
    public class ErrorHandler
    {
        /// <summary>
        /// Bundles a code, a developer message and a localized template. The setters are private,
        /// so a changed message means a new handler, as XmlFormatException builds.
        /// </summary>
        public ErrorHandler(int code, string message, UserMessage userMessage)
        {
            Code = code;
            Message = message;
            UserMessage = userMessage;
        }

        /// <summary>
        /// An error code specifying the error.
        /// </summary>
        public int Code { get; private set; }

        /// <summary>
        /// A developer error message that is printed on the console.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// A user message show in case of graphical user interface error.
        /// Use the UserMessage class to create custom error messages.
        /// Languages for user messages must be defined in language order in
        /// the Settings file.
        /// </summary>
        public UserMessage UserMessage { get; private set; }
    }
}
