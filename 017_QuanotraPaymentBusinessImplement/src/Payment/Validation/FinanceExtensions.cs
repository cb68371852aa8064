/*
 * Format checks for financial identifiers: each public method creates the matching FinanceUtils
 * checker and passes it, with a resource key, to CheckFormat. A null value is accepted, so
 * presence must be checked separately. An invalid value gives one error whose text
 * ResourcesProvider looks up for the user's configuration.
 */
using Quanotra.Payment.Business.Implementation.Resources;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Payment.Validation;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class FinanceExtensions
    {
        public static ValidationReport CheckIbanFormat(
            this string element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // A new checker is created on every call, and the rule itself lies in its IsValid
            // method.
            return CheckFormat(new IbanUtils(), element, "ErrorIbanFormat", config, name);
        }

        public static ValidationReport CheckPostalAccountFormat(
            this string element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            return CheckFormat(new PostalAccountUtils(), element, "ErrorPostalAccountFormat", config, name);
        }

        public static ValidationReport CheckBicFormat(
            this string element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            return CheckFormat(new BicUtils(), element, "ErrorBicFormat", config, name);
        }

        public static ValidationReport CheckBankCodeFormat(
            this string element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            return CheckFormat(new BankCodeUtils(), element, "ErrorBankCodeFormat", config, name);
        }

        public static ValidationReport CheckCreditorReferenceFormat(
            this string element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            return CheckFormat(new CreditorReferenceUtils(), element, "ErrorCreditorReferenceFormat", config, name);
        }

        public static ValidationReport CheckReferenceNumberFormat(
            this string element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            return CheckFormat(new ReferenceNumberUtils(), element, "ErrorReferenceNumberFormat", config, name);
        }

        /// <summary>
        /// All public methods here share this helper. The element reaches IsValid only when
        /// non-null, and name.ToString gives the field the error is reported against.
        /// </summary>
        private static ValidationReport CheckFormat(
            FinanceUtils checker,
            string element,
            string errorMsg,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if ((element != null) && !checker.IsValid(element))
            {
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(
                        name.ToString(),
                        ResourcesProvider.GetValidationMsg(config.UserConfig, errorMsg))
                });
            }
            else
            {
                // Valid values and null values both return a new empty report rather than
                // ValidationReport.Empty.
                return new ValidationReport();
            }
        }
    }
}
