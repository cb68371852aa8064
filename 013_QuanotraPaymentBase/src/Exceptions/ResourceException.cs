/*
 * Resource-lookup PaymentException. Unless it wraps a PaymentException, its code is "Base" +
 * "Resource" + "NotFound" or "UnknownError".
 */
using System;

namespace Quanotra.Payment.Base.Exceptions
{
    public class ResourceException : PaymentException
    {
        public enum Errors
        {
            NotFound,
            UnknownError
        }

        public ResourceException(string message, Errors code, Exception innerException = null) : base(message, LayerInfo.Code, "Resource", code.ToString(), innerException)
        {
        }
    }
}
