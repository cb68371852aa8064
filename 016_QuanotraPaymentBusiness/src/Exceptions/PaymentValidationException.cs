/*
 * Exception for payments that fail validation. It carries the business layer code, the category
 * "PaymentValidation" and an Errors member's name as its code.
 */
using System;
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Business.Exceptions
{
    public class PaymentValidationException : PaymentException
    {
        public enum Errors
        {
            InvalidPaymentIdentification,
            InvalidPayment
        }

        /// <summary>
        /// Passes code.ToString(), so the reported code is exactly the enum member's name. The
        /// inner exception may be left out.
        /// </summary>
        public PaymentValidationException(
            string message,
            Errors code,
            Exception innerException = null
            )
            :
           base(message, LayerInfo.Code, "PaymentValidation", code.ToString(), innerException)
        {
        }
    }
}
