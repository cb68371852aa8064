/*
 * Base exception whose PaymentErrorCode is copied from a directly nested PaymentException, or else
 * built by joining layer, name and code.
 */
using System;

namespace Quanotra.Payment.Base.Exceptions
{
    public class PaymentException : Exception
    {
        public PaymentException(string message, string layer, string exceptionName, string errorCode, Exception innerException = null) : base(message, innerException)
        {
            if (innerException is PaymentException)
            {
                PaymentErrorCode = (innerException as PaymentException).PaymentErrorCode;
            }
            else
            {
                // The parts are joined with no separators, so "Base" + "Resource" + "NotFound"
                // gives BaseResourceNotFound.
                PaymentErrorCode = layer + exceptionName + errorCode;
            }
        }

        public string PaymentErrorCode { get; }
    }
}
