/*
 * Validates the creditor's bank for the payment type in config. ValidateAsCreditor always runs
 * three checks under the parent name plus FinancialInstitution: whether the institution may or
 * must exist, ValidateSwiftFormat, and, for a non-null institution, the type rules from
 * ValidateOnType with BIC, bank-code, bank-code-type and postal-account-number checks. Each
 * per-type helper accepts a small set of field combinations and turns any other into a single
 * error. A wrong shape therefore yields one message even when several fields are off.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Implementation.Resources;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class CreditorFinancialInstitutionValidator
    {
        public static ValidationReport ValidateAsCreditor(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting creditor financial institution validation");
            ValidationReportFieldName name = parentName.Add("FinancialInstitution");
            // The three reports are built independently, so an institution that is present where
            // it is forbidden still goes through ValidateOnNotNull and can add more errors.
            return new ValidationReport
            (
                financialInstitution.ValidateExistance(config, name),
                financialInstitution.ValidateSwiftFormat(config, name),
                financialInstitution.ValidateOnNotNull(config, name)
            );
        }

        /// <summary>
        /// For slip payments and ChequePayment the creditor bank must be absent. All other types require
        /// it.
        /// </summary>
        private static ValidationReport ValidateExistance(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            switch (config.PaymentType)
            {
                case PaymentTypes.PostalIsPayment:
                case PaymentTypes.ChequePayment:
                case PaymentTypes.IsrPayment:
                case PaymentTypes.DomesticPostalOrderPayment:
                    return financialInstitution.CheckDoesNotExist(config, name);
                default:
                    return financialInstitution.CheckDoesExist(config, name);
            }
        }

        private static ValidationReport ValidateOnNotNull(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (financialInstitution != null)
            {
                // The format checks skip null fields, so each applies only to values that are set.
                // CheckBankCodeType requires a BankCodeType whenever BankCode is set.
                return new ValidationReport
                (
                    financialInstitution.ValidateOnType(config, name),
                    financialInstitution.Bic.CheckBicFormat(config, name.Add("Bic")),
                    financialInstitution.BankCode.CheckBankCodeFormat(config, name.Add("BankCode")),
                    financialInstitution.CheckBankCodeType(config, name.Add("BankCodeType")),
                    financialInstitution.ValidateOnPostal(config, name)
                );
            }
            else
            {
                return ValidationReport.Empty;
            }
        }

        /// <summary>
        /// Picks the allowed field shape by payment type, and each case merges its forbidden-field
        /// errors and a shape check into one report.
        /// </summary>
        private static ValidationReport ValidateOnType(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            switch (config.PaymentType)
            {
                // BankIsPayment forbids a BIC and an address. The remaining fields must form one of the
                // ValidateOnBankIs combinations.
                case PaymentTypes.BankIsPayment:
                    return new ValidationReport
                    (
                        financialInstitution.Bic.CheckDoesNotExist(config, name.Add("Bic")),
                        financialInstitution.Address.CheckDoesNotExist(config, name.Add("Address")),
                        financialInstitution.ValidateOnBankIs(config, name)
                    );
                // DomesticPayment forbids Name, Address and PostalAccount, leaving the bank to be
                // named by exactly one of BankCode and Bic.
                case PaymentTypes.DomesticPayment:
                    return new ValidationReport
                    (
                        financialInstitution.Name.CheckDoesNotExist(config, name.Add("Name")),
                        financialInstitution.Address.CheckDoesNotExist(config, name.Add("Address")),
                        financialInstitution.PostalAccount.CheckDoesNotExist(config, name.Add("PostalAccount")),
                        financialInstitution.ValidateOnDomestic(config, name)
                    );
                // Foreign-currency domestic payments forbid only PostalAccount, and
                // ValidateOnDomesticForeign limits the other fields to three shapes.
                case PaymentTypes.DomesticForeignCurrencyPayment:
                    return new ValidationReport
                    (
                        financialInstitution.PostalAccount.CheckDoesNotExist(config, name.Add("PostalAccount")),
                        financialInstitution.ValidateOnDomesticForeign(config, name)
                    );
                // SEPA identifies the bank by BIC alone.
                case PaymentTypes.SepaPayment:
                    return new ValidationReport
                    (
                        financialInstitution.Name.CheckDoesNotExist(config, name.Add("Name")),
                        financialInstitution.Address.CheckDoesNotExist(config, name.Add("Address")),
                        financialInstitution.PostalAccount.CheckDoesNotExist(config, name.Add("PostalAccount")),
                        financialInstitution.BankCode.CheckDoesNotExist(config, name.Add("BankCode")),
                        financialInstitution.Bic.CheckDoesExist(config, name.Add("Bic"))
                    );
                // International payments forbid PostalAccount, and ValidateOnInternational accepts
                // either a BIC alone or a name with an address.
                case PaymentTypes.InternationalPayment:
                    return new ValidationReport
                    (
                        financialInstitution.PostalAccount.CheckDoesNotExist(config, name.Add("PostalAccount")),
                        financialInstitution.ValidateOnInternational(config, name)
                    );
                // Other types get no combination rules here, including those for which
                // ValidateExistance forbids the institution.
                default:
                    return ValidationReport.Empty;
            }
        }

        private static ValidationReport ValidateOnBankIs(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Fails unless one of two shapes holds: BankCode set with no Name (PostalAccount may
            // be set or not), or Name and PostalAccount set with no BankCode. For example,
            // BankCode plus Name keeps both halves true and fails. Name alone also fails, because
            // BankCode and PostalAccount are both null.
            if ((financialInstitution.BankCode == null || financialInstitution.Name != null)
                && (financialInstitution.PostalAccount == null
                    || financialInstitution.Name == null
                    || financialInstitution.BankCode != null))
            {
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(
                        name.ToString(),
                        ResourcesProvider.GetValidationMsg(
                            config.UserConfig, "ErrorFinancialInstitutionBvr"))
                });
            }
            else
            {
                return ValidationReport.Empty;
            }
        }

        private static ValidationReport ValidateOnDomestic(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // The condition is false only when exactly one of BankCode and Bic is set. BankCode
            // without Bic breaks the first half, and Bic without BankCode breaks the second. Both
            // set, or neither, keeps both halves true and gives
            // ErrorFinancialInstitutionBankOrPost.
            if ((financialInstitution.BankCode == null || financialInstitution.Bic != null)
                && (financialInstitution.BankCode != null || financialInstitution.Bic == null))
            {
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(
                        name.ToString(),
                        ResourcesProvider.GetValidationMsg(config.UserConfig, "ErrorFinancialInstitutionBankOrPost"))
                });
            }
            else
            {
                return ValidationReport.Empty;
            }
        }

        private static ValidationReport ValidateOnDomesticForeign(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Each clause is broken by one accepted shape, so the error is skipped only in three
            // cases: BankCode alone, Bic alone, or Name and Address together with no BankCode or
            // Bic. For example, Bic plus Name keeps all three clauses true and fails, and Name
            // without Address fails the same way.
            if ((financialInstitution.BankCode == null
                || financialInstitution.Bic != null
                || financialInstitution.Name != null
                || financialInstitution.Address != null)
                && (financialInstitution.BankCode != null
                    || financialInstitution.Bic == null
                    || financialInstitution.Name != null
                    || financialInstitution.Address != null)
                && (financialInstitution.BankCode != null
                    || financialInstitution.Bic != null
                    || financialInstitution.Name == null
                    || financialInstitution.Address == null))
            {
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(
                        name.ToString(),
                        ResourcesProvider.GetValidationMsg(
                            config.UserConfig, "ErrorFinancialInstitutionBankOrPostForeign"))
                });
            }
            else
            {
                return ValidationReport.Empty;
            }
        }

        private static ValidationReport ValidateOnInternational(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Passes for a BIC with BankCode, Name and Address all null, or for Name and Address
            // with no BIC. In the second shape BankCode is not tested, so such a bank may also
            // carry a bank code. Bic plus Name fails, because the first clause holds through Name
            // and the second through Bic.
            if ((financialInstitution.Bic == null
                || financialInstitution.BankCode != null
                || financialInstitution.Name != null
                || financialInstitution.Address != null)
                && (financialInstitution.Bic != null
                    || financialInstitution.Name == null
                    || financialInstitution.Address == null))
            {
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(
                        name.ToString(),
                        ResourcesProvider.GetValidationMsg(config.UserConfig, "ErrorFinancialInstitutionSwift"))
                });
            }
            else
            {
                return ValidationReport.Empty;
            }
        }

        private static ValidationReport ValidateOnPostal(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Only the nested Number is checked, in postal account format, under the field name
            // plus PostalAccount then Number. A PostalAccount whose Number is null passes, because
            // CheckFormat skips null values.
            if (financialInstitution.PostalAccount != null)
            {
                return financialInstitution.PostalAccount.Number.CheckPostalAccountFormat(
                    config,
                    name.Add("PostalAccount").Add("Number")
                );
            }
            else
            {
                return ValidationReport.Empty;
            }
        }
    }
}
