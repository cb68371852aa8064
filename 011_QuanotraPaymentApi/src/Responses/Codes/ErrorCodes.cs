/*
 * Enumerates response error codes, each named by a leading layer prefix (Base, Model, Business,
 * Storage, Transmission, Engine), then an area and the specific failure. Members have no explicit
 * values, so they are numbered from zero in declaration order. Inserting, removing or reordering a
 * member renumbers every member after it, so any integer form of these codes stored or sent
 * elsewhere would then map to a different name.
 */
namespace Quanotra.Payment.Api.Responses.Codes
{
	public enum ErrorCodes
	{
		/// <summary>
		/// First member, so its value is 0 and it is what default(ErrorCodes) or an unset field of
		/// this type holds.
		/// </summary>
		Unknown,
		BaseAppConfigUnsupportedLanguage,
		BaseAppConfigInvalidIssuer,
		ModelAtomicPaymentSerializationError,
		BusinessPaymentGenerationMissingPaymentOrders,
		BusinessPaymentGenerationMissingPayments,
		BusinessPaymentGenerationInvalidSalaryPayment,
		BusinessPaymentGenerationMissingOrderAttributes,
		BusinessPaymentValidationInvalidPaymentIdentification,
		BusinessPaymentValidationInvalidPayment,
		BusinessXmlValidationInvalidPaymentXmlFile,
		BusinessParsingArchiveBvrExtractError,
		BusinessParsingArchiveImagesExtractError,
		BusinessParsingBvrProcessingError,
		BusinessParsingDtaProcessingError,
		BusinessParsingStatementProcessingError,
		BusinessParsingStatusReportProcessingError,
		BusinessParsingNotificationProcessingError,
		BusinessParsingInvalidIdentification,
		StorageStoreVersionOlderStoreVersion,
		StorageStoreVersionNewerStoreVersion,
		StorageStoreInitializationInvalidStorePath,
		TransmissionTransmissionStatusCodeNotFound,
		TransmissionTransmissionInvalidStatusCode,
		TransmissionTransmissionServiceBlocked,
		TransmissionTransmissionProcessingError,
		TransmissionTransmissionUnsupportedStatusCode,
		EngineCommitOperationCommitError,
		EngineCommitOperationCancelError,
		EngineEngineOperationBvrAddError,
		EngineEngineOperationBvrAckError,
		EngineEngineOperationBvrUnackError,
		EngineEngineOperationImageAddError,
		EngineEngineOperationImageRemoveError,
		EngineEngineOperationDtaAddError,
		EngineEngineOperationDtaAckError,
		EngineEngineOperationDtaFileAddError,
		EngineEngineOperationDtaFileRemoveError,
		EngineEngineOperationPaymentAddError,
		EngineEngineOperationPaymentRemoveError,
		EngineEngineOperationPaymentReleaseError,
		EngineEngineOperationPaymentUnreleaseError,
		EngineEngineOperationPaymentAcceptError,
		EngineEngineOperationPaymentRejectError,
		EngineEngineOperationPaymentExecuteError,
		EngineEngineOperationOrderCreateError,
		EngineEngineOperationOrderModifyError,
		EngineEngineOperationOrderAbortError,
		EngineEngineOperationOrderArchiveError,
		EngineEngineOperationMissingOrderTitle,
		EngineEngineOperationAbortNoReleasedPaymentsError,
		EngineEngineOperationAbortUnabortableOrderError,
		EngineEngineOperationArchiveNoCompletedPaymentsError,
		EngineEngineOperationStatementAddError,
		EngineEngineOperationStatementRemoveError,
		EngineEngineOperationStatusReportAddError,
		EngineEngineOperationStatusReportRemoveError,
		EngineEngineOperationTffFileAddError,
		EngineEngineOperationTffFileRemoveError,
		/// <summary>
		/// Last member, so a code appended after it leaves every existing numeric value unchanged.
		/// </summary>
		EngineEngineOperationInvalidElementName
	}
}
