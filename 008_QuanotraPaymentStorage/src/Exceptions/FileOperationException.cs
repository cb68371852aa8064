/*
 * Plain exception for failed file operations, passing the message and optional inner exception to
 * Exception.
 */
namespace Quanotra.Payment.Storage.Exceptions
{
    using System;

    public class FileOperationException : Exception
    {
        public FileOperationException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
