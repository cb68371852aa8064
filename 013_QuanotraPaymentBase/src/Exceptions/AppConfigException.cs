/*
 * Configuration-related PaymentException. Unless its inner exception is a PaymentException, its
 * code joins "Base", "AppConfig" and the enum name, for example BaseAppConfigInvalidIssuer.
 */
using System;

namespace Quanotra.Payment.Base.Exceptions
{
    public class AppConfigException : PaymentException
    {
        public enum Errors
        {
            UnsupportedLanguage,
            InvalidIssuer,
            SerializationError
        }

        public AppConfigException(string message, Errors code, Exception innerException = null) : base(message, LayerInfo.Code, "AppConfig", code.ToString(), innerException)
        {
        }
    }
}
