/*
 * Shared structural checks on accounts and financial institutions, each testing which identifying
 * fields are set. When the combination is not allowed, a check returns a report with one error
 * whose message ResourcesProvider looks up for the user's configuration. A null element always
 * yields an empty report, so presence has to be checked separately, as the validators do with
 * CheckDoesExist before calling these.
 */
using Quanotra.Payment.Business.Implementation.Resources;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class ContentExtensions
    {
        /// <summary>
        /// Requires exactly one of Iban, Number and Codeline. Setting two or three, or none, gives
        /// the same ErrorAccountUnique error. For example, Iban plus Codeline fails the first test,
        /// and an account with all three null fails the second.
        /// </summary>
        public static ValidationReport CheckIsUnique(
            this IAccount element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (element != null)
            {
                if ((element.Iban != null && element.Number != null)
                    || (element.Iban != null && element.Codeline != null)
                    || (element.Codeline != null && element.Number != null))
                {
                    return new ValidationReport(new IValidationReportError[]
                    {
                        new ValidationReportError(
                            name.ToString(),
                            ResourcesProvider.GetValidationMsg(config.UserConfig, "ErrorAccountUnique"))
                    });
                }
                if (element.Iban == null && element.Number == null && element.Codeline == null)
                {
                    return new ValidationReport(new IValidationReportError[]
                    {
                        new ValidationReportError(
                            name.ToString(),
                            ResourcesProvider.GetValidationMsg(config.UserConfig, "ErrorAccountUnique"))
                    });
                }
            }
            return new ValidationReport();
        }

        /// <summary>
        /// Requires exactly one of Iban and Number (exclusive or): both set or both null is an
        /// error. Codeline is not looked at here, so callers that forbid it check it on their own,
        /// as DebtorAccountValidator does.
        /// </summary>
        public static ValidationReport CheckIbanOrNumber(
            this IAccount element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (element != null)
            {
                if ((element.Iban == null && element.Number == null)
                    || (element.Iban != null && element.Number != null))
                {
                    return new ValidationReport(new IValidationReportError[]
                    {
                        new ValidationReportError(
                            name.ToString(),
                            ResourcesProvider.GetValidationMsg(
                                config.UserConfig, "ErrorAccountIbanOrNumber"))
                    });
                }
            }
            return new ValidationReport();
        }

        /// <summary>
        /// Requires exactly one of Bic and BankCode, and both set or both null gives
        /// ErrorFinancialInstitutionBankOrBic.
        /// </summary>
        public static ValidationReport CheckBankOrBic(
            this IFinancialInstitution element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (element != null)
            {
                if ((element.Bic == null && element.BankCode == null)
                    || (element.Bic != null && element.BankCode != null))
                {
                    return new ValidationReport(new IValidationReportError[]
                    {
                        new ValidationReportError(
                            name.ToString(),
                            ResourcesProvider.GetValidationMsg(
                                config.UserConfig, "ErrorFinancialInstitutionBankOrBic"))
                    });
                }
            }
            return new ValidationReport();
        }

        /// <summary>
        /// A bank code is only accepted together with a BankCodeType, while a BankCodeType without
        /// a bank code passes.
        /// </summary>
        public static ValidationReport CheckBankCodeType(
            this IFinancialInstitution element,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if ((element != null) && (element.BankCode != null) && (element.BankCodeType == null))
            {
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(
                        name.ToString(),
                        ResourcesProvider.GetValidationMsg(
                            config.UserConfig, "ErrorFinancialInstitutionBankCodeType"))
                });
            }
            else
            {
                return new ValidationReport();
            }
        }
    }
}
