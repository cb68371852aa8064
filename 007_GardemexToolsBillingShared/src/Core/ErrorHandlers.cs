/*
 * Holds one shared ErrorHandler instance per outcome, each built from a numeric code, a technical
 * description and a user message from Messages.UserMessages. The numeric codes are distinct across
 * all fifteen entries, with 0 for the success case and 20 for the catch-all, so a code identifies
 * its handler. The fields are static and are initialised once, when the class is first used.
 */
namespace Gardemex.Tools.Billing.Shared.Core
{
    public static class ErrorHandlers
    {
        public static ErrorHandler Correct = new ErrorHandler(0, "", Messages.UserMessages.CorrectMsg);
        public static ErrorHandler ArgumentError = new ErrorHandler(1, "The specified argument is not valid / is missing", Messages.UserMessages.EmptyMsg);
        public static ErrorHandler DateError = new ErrorHandler(2, "The date is not valid", Messages.UserMessages.DateMsg);
        public static ErrorHandler DecimalError = new ErrorHandler(3, "The decimal format is not valid", Messages.UserMessages.DecimalMsg);
        public static ErrorHandler BillerIdError = new ErrorHandler(4, "Malformed Biller ID", Messages.UserMessages.BillerIdMsg);
        public static ErrorHandler EsrError = new ErrorHandler(5, "Invalid ESR Customer Number format", Messages.UserMessages.EsrMsg);
        public static ErrorHandler SenderIdError = new ErrorHandler(6, "Invalid Sender ID", Messages.UserMessages.SenderIdMsg);
        public static ErrorHandler MsgLinesError = new ErrorHandler(7, "The number of available message lines has been exceeded", Messages.UserMessages.MsgLinesMsg);
        public static ErrorHandler ParamLengthError = new ErrorHandler(8, "The parameter does not have a correct length", Messages.UserMessages.ParamLengthMsg);
        /// <summary>
        /// Code 13 sits with the input-validation group even though it is numbered after the 9 to
        /// 12 group below, so codes do not follow declaration order.
        /// </summary>
        public static ErrorHandler MissingError = new ErrorHandler(13, "A mandatory parameter is missing", Messages.UserMessages.MissingMsg);

        /// <summary>
        /// From here the handlers cover processing, network, file and logic failures. Codes 9 to 12
        /// all pair with EmptyMsg rather than a dedicated user message, as ArgumentError does
        /// above.
        /// </summary>
        public static ErrorHandler ProcessingError = new ErrorHandler(9, "There was a problem during the xml request generation", Messages.UserMessages.EmptyMsg);
        public static ErrorHandler NetworkError = new ErrorHandler(10, "There was a problem during the network transaction", Messages.UserMessages.EmptyMsg);
        public static ErrorHandler FileError = new ErrorHandler(11, "File management error", Messages.UserMessages.EmptyMsg);
        public static ErrorHandler LogicalError = new ErrorHandler(12, "There was a logical error in the transaction", Messages.UserMessages.EmptyMsg);
        public static ErrorHandler UnknownError = new ErrorHandler(20, "There was an unknown error during the transaction", Messages.UserMessages.UnknownErrorMsg);
    }
}
