/*
 * Defines the exception for failed engine operations on BVRs, images, DTA, payments, orders,
 * statements, status reports and account info. Each instance carries the engine layer code, the
 * fixed category "EngineOperation" and an error code taken from the Errors enum, so a handler can
 * tell the operation and the failure apart without parsing the message.
 */
using Quanotra.Payment.Base.Exceptions;
using System;

namespace Quanotra.Payment.Engine.Exceptions
{
    /// <summary>
    /// Exceptions levées par l'IEngine
    /// </summary>
    public class EngineOperationException : PaymentException
    {
        /// <summary>
        /// Only the member name is passed on as the code string, through ToString. Renaming a
        /// member therefore changes the code that reaches PaymentException and anything that
        /// compares against it.
        /// </summary>
        public enum Errors
        {
            BvrAddError,
            BvrAckError,
            BvrUnackError,
            ImageAddError,
            ImageRemoveError,
            DtaAddError,
            DtaAckError,
            DtaFileAddError,
            DtaFileRemoveError,
            PaymentAddError,
            PaymentRemoveError,
            PaymentReleaseError,
            PaymentUnreleaseError,
            PaymentAcceptError,
            PaymentRejectError,
            PaymentExecuteError,
            OrderCopyMissing,
            OrderCreateError,
            OrderModifyError,
            OrderAbortError,
            OrderArchiveError,
            OrderArchivedPaymentsError,
            OrderUnarchiveError,
            UntransmitAutomaticallyError,
            MissingOrderError,
            OrderCommitError,
            OrderExistsError,
            OrderCommittedError,
            TransmittedOrderModificationError,
            MissingOrderTitle,
            UntransmittedNoReleasedPaymentsError,
            ArchiveNoCompletedPaymentsError,
            StatementAddError,
            StatementRemoveError,
            StatusReportAddError,
            StatusReportRemoveError,
            /// <summary>
            /// AccountInfoIbanMissmatch and AccountIbanMissmatch are distinct members, so they
            /// produce distinct code strings.
            /// </summary>
            AccountInfoAddError,
            AccountInfoModificationError,
            AccountInfoRemoveError,
            AccountInfoIbanMissmatch,
            MissingAccountError,
            TffFileAddError,
            TffFileRemoveError,
            InvalidElementName,
            InvalidIban,
            AccountIbanMissmatch,
            AccountInfoDoesNotExist,
            /// <summary>
            /// From here to the end the members are listed alphabetically. Inserting a member
            /// shifts the numeric values of those after it, but the name strings passed as codes
            /// stay the same.
            /// </summary>
            BadOrderArchivingState,
            BadOrderTransmissionState,
            CannotSetUntransmittedAutomaticallyTransmittedOrder,
            CouldNotAbortOrder,
            CouldNotAddAccountInfo,
            CouldNotAddBvImageFile,
            CouldNotAddBvrToReceived,
            CouldNotAddPaymentToOrder,
            CouldNotAddRawFile,
            CouldNotAddStatementReport,
            CouldNotAddStatusReport,
            CouldNotAddTffFile,
            CouldNotArchiveOrder,
            CouldNotCommitOrder,
            CouldNotCreateOrder,
            CouldNotCreatePayment,
            CouldNotDeletePayment,
            CouldNotGetRawFile,
            CouldNotModifyAccountInfo,
            CouldNotModifyOrder,
            CouldNotMoveBvrToAck,
            CouldNotMoveFromArchive,
            CouldNotMoveToArchive,
            CouldNotRemoveAccountInfo,
            CouldNotRemoveBvImageFile,
            CouldNotRemovePaymentFromOrder,
            CouldNotRemoveRawFile,
            CouldNotRemoveStatementReport,
            CouldNotRemoveTffFile,
            CouldNotSetPaymentsAccepted,
            CouldNotSetPaymentsExecuted,
            CouldNotSetPaymentsRejected,
            CouldNotUnackBvr,
            CouldNotUnarchive,
            InvalidElement,
            InvalidFileName,
            InvalidIbanFormat,
            MissingMandatoryOrderInformation,
            OrderAlreadyExists,
            OrderCommitted,
            OrderDoesNotExist,
            OrderNotCommitted
        }

        /// <summary>
        /// The innerException parameter defaults to null, so a failure detected by the engine
        /// itself can be raised without a wrapped cause. A caught exception can be passed along to
        /// keep its details, for example a CouldNotCommitOrder wrapping the error that stopped the
        /// commit.
        /// </summary>
        public EngineOperationException(string message, Errors code, Exception innerException = null)
            : base(message, LayerInfo.Code, "EngineOperation", code.ToString(), innerException)
        {

        }
    }
}
