/*
 * Plain exception for store failures; the message and optional inner exception go straight to
 * Exception.
 */
namespace Quanotra.Payment.Storage.Exceptions
{
    using System;

    public class StoreException : Exception
    {
        public StoreException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
