using System;

namespace Quanotra.Payment.Engine.Exceptions
{
    /// <summary>
    /// Exception levée lors d'une erreur lors du déplacement de fichiers
    /// </summary>
    public class PaymentMoveException : Exception
    {
        /// <summary>
        /// The inner exception is optional; when omitted the base Exception keeps a null
        /// InnerException.
        /// </summary>
        public PaymentMoveException(string message, Exception innerException = null)
            : base(message, innerException)
        {

        }
    }
}
