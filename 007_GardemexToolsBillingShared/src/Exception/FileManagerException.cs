using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// An exception occuring while reading or writing files.
    /// </summary>
    public class FileManagerException : BillingException
    {
        /// <summary>
        /// Constructor of the custom FileException.
        /// </summary>
        /// <param name="message">Description of the error.</param>
        /// <param name="filePath">The path of the target file.</param>
        public FileManagerException(string message, string filePath) : 
            base(ErrorHandlers.FileError, message, UserMessages.FileManagerMsg.Get(filePath))
        {
        }
    }
}
