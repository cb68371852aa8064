/*
 * Turns an error code returned by the server into a BillingException under the logical-error
 * handler. The developer message carries the raw code. The user message is picked in the
 * constructor body, after the base constructor has already run with an empty one.
 */
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Exception
{
    /// <summary>
    /// An exception concerning some error returns by the server.
    /// </summary>
    public class LogicalErrorException : BillingException
    {
        /// <summary>
        /// Constructor of the custom LogicalError exception.
        /// </summary>
        /// <param name="errCode">The error code received from the server.</param>
        public LogicalErrorException(string errCode) :
            base(ErrorHandlers.LogicalError, $"The target server sent an error having the following code : {errCode}", "")
        {
            string msg;
            // The match is on the exact string, so "-01" or " -1" fall to the default case. Codes
            // "-11" and "-12" share one message. An unlisted code such as "-7" yields the
            // unknown-code text with "-7" appended by Get.
            switch (errCode)
            {
                case "-1": msg = UserMessages.SchemaValidationMsg.Get(); break;
                case "-2": msg = UserMessages.SignatureUnverifiedMsg.Get(); break;
                case "-3": msg = UserMessages.TransactionSentMsg.Get(); break;
                case "-4": msg = UserMessages.NoCreditworthinessTicketMsg.Get(); break;
                case "-5": msg = UserMessages.TotalAmountOnCreditworthinessTicketMsg.Get(); break;
                case "-6": msg = UserMessages.CertificateFingerprintMsg.Get(); break;
                case "-8": msg = UserMessages.CreditworthinessTicketExpiredMsg.Get(); break;
                case "-11": msg = UserMessages.InvoiceTypeNotFoundMsg.Get(); break;
                case "-12": msg = UserMessages.InvoiceTypeNotFoundMsg.Get(); break;
                case "-15": msg = UserMessages.CustomerTypeMsg.Get(); break;
                case "-19": msg = UserMessages.TimestampOldMsg.Get(); break;
                case "-31": msg = UserMessages.InvalidCreditIdMsg.Get(); break;
                default: msg = UserMessages.UnknownCodeMsg.Get(errCode); break;
            }
            // Replaces the empty user message passed to the base constructor. The base Message
            // text, built from the handler and the code, is left as it was.
            UserMessage = msg;
        }
    }
}
