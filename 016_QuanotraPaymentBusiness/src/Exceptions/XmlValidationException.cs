/*
 * Exception for an invalid payment XML file. It carries the business layer code, the category
 * "XmlValidation" and the Errors member's name.
 */
using System;
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Business.Exceptions
{
    public class XmlValidationException : PaymentException
    {
        public enum Errors
        {
            InvalidPaymentXmlFile
        }

        /// <summary>
        /// With the single member, the code string is always "InvalidPaymentXmlFile".
        /// </summary>
        public XmlValidationException(
            string message,
            Errors code,
            Exception innerException = null
            )
            :
            base(message, LayerInfo.Code, "XmlValidation", code.ToString(), innerException)
        {
        }
    }
}
