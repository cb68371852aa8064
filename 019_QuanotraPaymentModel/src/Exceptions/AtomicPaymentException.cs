/*
 * Wraps model-layer failures in PaymentException with a fixed layer and area. Each error code is
 * passed as its enum name.
 */
using Quanotra.Payment.Base.Exceptions;
using System;

namespace Quanotra.Payment.Model.Exceptions
{
    public class AtomicPaymentException : PaymentException
    {
        /// <summary>
        /// Example: Errors.SerializationError reaches the base as layer "Model" (LayerInfo.Code),
        /// area "AtomicPayment" and code text "SerializationError".
        /// </summary>
        public AtomicPaymentException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "AtomicPayment", code.ToString(), innerException)
        {
        }

        public enum Errors
        {
            // Erreur de serialization
            SerializationError,
        }
    }
}
