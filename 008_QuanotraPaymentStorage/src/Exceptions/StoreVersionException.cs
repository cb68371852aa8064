/*
 * Reports store version mismatches as a PaymentException tagged with this layer's code and the
 * category "StoreVersion".
 */
namespace Quanotra.Payment.Storage.Exceptions
{
    using Base.Exceptions;
    using System;

    public class StoreVersionException : PaymentException
    {
        /// <summary>
        /// The enum member's name, not its number, becomes the error code string, for example
        /// "NewerStoreVersion".
        /// </summary>
        public StoreVersionException(string message, StoreVersionException.Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "StoreVersion", code.ToString(), innerException)
        {
        }

        public enum Errors : int
        {
            OlderStoreVersion,
            NewerStoreVersion,
        }
    }
}
