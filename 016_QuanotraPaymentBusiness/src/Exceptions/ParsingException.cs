/*
 * Exception for parsing failures. It is tagged with the business layer code, the fixed category
 * "Parsing" and the name of one Errors member.
 */
using System;
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Business.Exceptions
{
    public class ParsingException : PaymentException
    {
        public enum Errors
        {
            ArchiveBvrExtractError,
            ArchiveImagesExtractError,
            BvrProcessingError,
            DtaProcessingError,
            StatementProcessingError,
            StatusReportProcessingError,
            NotificationProcessingError,
            InvalidIdentification
        }

        /// <summary>
        /// The code reaches the base as the member's name, so Errors.InvalidIdentification becomes
        /// the string "InvalidIdentification". Renaming a member therefore changes the reported
        /// code. innerException defaults to null.
        /// </summary>
        public ParsingException(
            string message,
            Errors code,
            Exception innerException = null
            )
            :
           base(message, LayerInfo.Code, "Parsing", code.ToString(), innerException)
        {
        }
    }
}
