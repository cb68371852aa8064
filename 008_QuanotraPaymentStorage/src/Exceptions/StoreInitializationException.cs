/*
 * Reports store initialization failures as a PaymentException tagged with this layer's code and
 * the category "StoreInitialization".
 */
namespace Quanotra.Payment.Storage.Exceptions
{
    using Base.Exceptions;
    using System;

    public class StoreInitializationException : PaymentException
    {
        /// <summary>
        /// The enum member's name, not its number, becomes the error code string, for example
        /// "InvalidStorePath".
        /// </summary>
        public StoreInitializationException(string message, StoreInitializationException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "StoreInitialization", code.ToString(), innerException)
        {
        }

        public enum Errors : int
        {
            InvalidStorePath,
        }
    }
}
