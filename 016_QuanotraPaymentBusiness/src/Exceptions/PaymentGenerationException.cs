/*
 * Exception for failures while generating payments. It is tagged with the business layer code, the
 * category "PaymentGeneration" and the chosen Errors member's name.
 */
using System;
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Business.Exceptions
{
    public class PaymentGenerationException : PaymentException
    {
        public enum Errors
        {
            MissingPaymentOrders,
            MissingPayments,
            InvalidSalaryPayment,
            MissingOrderAttributes
        }

        /// <summary>
        /// The enum value is passed on as its name, e.g. MissingPayments becomes "MissingPayments".
        /// innerException is optional and defaults to null.
        /// </summary>
        public PaymentGenerationException(
            string message,
            Errors code,
            Exception innerException = null
            )
            :
            base(message, LayerInfo.Code, "PaymentGeneration", code.ToString(), innerException)
        {
        }
    }
}
