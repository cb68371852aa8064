/*
 * Defines the exception for a failed commit or cancel of changes, tagging each instance with the
 * engine layer code and the fixed category "CommitOperation".
 */
using Quanotra.Payment.Base.Exceptions;
using System;

namespace Quanotra.Payment.Engine.Exceptions
{
    /// <summary>
    /// Exception levée lors d'une erreur de commit
    /// </summary>
    public class CommitOperationException : PaymentException
    {
        public enum Errors
        {
            CommitError,
            CancelError,
            CouldNotApplyChanges,
            CouldNotCancelChanges
        }

        /// <summary>
        /// The error code reaches the base as the member's name, so Errors.CancelError becomes
        /// "CancelError".
        /// </summary>
        public CommitOperationException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "CommitOperation", code.ToString(), innerException)
        {
        }
    }
}
