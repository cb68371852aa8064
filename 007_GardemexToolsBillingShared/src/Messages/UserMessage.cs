using Gardemex.Tools.Billing.Shared.Core;

namespace Gardemex.Tools.Billing.Shared.Messages
{
    /// <summary>
    /// This class class is a container for text array of messages.   
    /// To get a susbscribed message, call the Get() method.
    /// Normally, you want to use the UserMessages class to have
    /// a list of available messages.
    /// </summary>
    public class UserMessage
    {
        /// <summary>
        /// One text per language, indexed by the UserLanguages constants.
        /// </summary>
        private string[] Messages;

        /// <summary>
        /// The container for messages. The language order may be predefined in the class.
        /// </summary>
        /// <param name="messages">All messages </param>
        public UserMessage(string[] messages)
        {
            Messages = messages;
        }

        /// <summary>
        /// Gets a message for the defined user language (see Settings.cs file).
        /// If arguments are passed, it will be printed at the end of the message.
        /// </summary>
        /// <param name="argument">The argument(s) to add at the end of the message.</param>
        public string Get(string argument = null)
        {
            // A null or empty argument adds nothing. Example: FileManagerMsg.Get("a.pdf") in
            // English gives "Unable to access or process the following file: a.pdf".
            string extAttribute = "";
            if (!string.IsNullOrEmpty(argument))
            {
                extAttribute = " " + argument;
            }

            // SystemSettings.Language selects the entry. The arrays in UserMessages hold English,
            // French and German at indexes 0 to 2.
            return Messages[SystemSettings.Language] + extAttribute;
        }
    }
}
