/*
 * Reports store security failures as a PaymentException tagged with this layer's code and the
 * category "StoreSecurity".
 */
namespace Quanotra.Payment.Storage.Exceptions
{
    using Base.Exceptions;
    using System;

    public class StoreSecurityException : PaymentException
    {
        /// <summary>
        /// The enum member's name, not its number, becomes the error code string, for example
        /// "IncorrectPassword".
        /// </summary>
        public StoreSecurityException(string message, StoreSecurityException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "StoreSecurity", code.ToString(), innerException)
        {
        }

        public enum Errors : int
        {
            MultiplePasswords,
            IncorrectPassword,
        }
    }
}
