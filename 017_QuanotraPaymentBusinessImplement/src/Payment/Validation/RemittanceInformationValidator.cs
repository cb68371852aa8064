/*
 * Validates a payment's remittance information by payment type, merging three reports: whether the
 * block must exist, its SWIFT character format, and the rules for its fields. ISR and SEPA
 * payments require the block, so a missing one yields an error; other types accept its absence.
 * When present, ISR requires a reference number, SEPA requires a creditor reference, and every
 * other type allows only communication. Fields a type does not allow are reported as errors, not
 * warnings.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class RemittanceInformationValidator
    {
        public static ValidationReport Validate(
            this IRemittanceInformation remittanceInformation,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting remittance information validation");

            // Field paths below this become, for example,
            // "Payment.RemittanceInformation.ReferenceNumber".
            var name = parentName.Add("RemittanceInformation");

            return new ValidationReport(
                remittanceInformation.ValidateExistance(config, name),
                remittanceInformation.ValidateSwiftFormat(config, name),
                remittanceInformation.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateExistance(
            this IRemittanceInformation remittanceInformation,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Only ISR and SEPA fall into the case; any other type leaves the switch and returns
            // an empty report.
            switch (config.PaymentType)
            {
                case PaymentTypes.IsrPayment:
                case PaymentTypes.SepaPayment:
                    return new ValidationReport(
                        remittanceInformation.CheckDoesExist(config, name)
                    );
            }

            return ValidationReport.Empty;
        }

        private static ValidationReport ValidateOnNotNull(
            this IRemittanceInformation remittanceInformation,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // A null block returns empty here, so a missing block for ISR or SEPA gives only the
            // single error from ValidateExistance.
            if (remittanceInformation != null)
            {
                switch (config.PaymentType)
                {
                    case PaymentTypes.IsrPayment:
                        // A missing reference number yields the CheckDoesExist error, while the
                        // length limit of 100 skips null and adds nothing. Creditor reference and
                        // communication must be absent.
                        return new ValidationReport(
                            remittanceInformation.ReferenceNumber.CheckDoesExist(config, name.Add(nameof(remittanceInformation.ReferenceNumber))),
                            remittanceInformation.ReferenceNumber.CheckMaxLength(100, config, name.Add(nameof(remittanceInformation.ReferenceNumber))),
                            remittanceInformation.ReferenceNumber.CheckReferenceNumberFormat(config, name.Add(nameof(remittanceInformation.ReferenceNumber))),
                            remittanceInformation.CreditorReference.CheckDoesNotExist(config, name.Add(nameof(remittanceInformation.CreditorReference))),
                            remittanceInformation.Communication.CheckDoesNotExist(config, name.Add(nameof(remittanceInformation.Communication)))
                        );
                    case PaymentTypes.SepaPayment:
                        // Same shape as ISR with the roles swapped: the creditor reference is
                        // required and capped at 40 characters, while reference number and
                        // communication must be absent.
                        return new ValidationReport(
                            remittanceInformation.CreditorReference.CheckDoesExist(config, name.Add(nameof(remittanceInformation.CreditorReference))),
                            remittanceInformation.CreditorReference.CheckMaxLength(40, config, name.Add(nameof(remittanceInformation.CreditorReference))),
                            remittanceInformation.CreditorReference.CheckCreditorReferenceFormat(config, name.Add(nameof(remittanceInformation.CreditorReference))),
                            remittanceInformation.ReferenceNumber.CheckDoesNotExist(config, name.Add(nameof(remittanceInformation.ReferenceNumber))),
                            remittanceInformation.Communication.CheckDoesNotExist(config, name.Add(nameof(remittanceInformation.Communication)))
                        );
                    default:
                        // Communication is optional here and capped at 140 characters; a
                        // 141-character text yields one error ending in ": 140".
                        return new ValidationReport(
                            remittanceInformation.Communication.CheckMaxLength(140, config, name.Add(nameof(remittanceInformation.Communication))),
                            remittanceInformation.ReferenceNumber.CheckDoesNotExist(config, name.Add(nameof(remittanceInformation.ReferenceNumber))),
                            remittanceInformation.CreditorReference.CheckDoesNotExist(config, name.Add(nameof(remittanceInformation.CreditorReference)))
                        );
                }
            }

            return ValidationReport.Empty;
        }
    }
}
