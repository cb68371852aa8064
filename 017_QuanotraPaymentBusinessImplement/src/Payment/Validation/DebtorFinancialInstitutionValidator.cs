/*
 * Validates the debtor's bank, which goes through CheckDoesExist for every payment type and is
 * named by exactly one of BIC and bank code. Name, Address and PostalAccount are forbidden, BIC
 * and bank code are format-checked when set, and a bank code needs a BankCodeType. All results are
 * merged under the parent name plus FinancialInstitution.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class DebtorFinancialInstitutionValidator
    {
        public static ValidationReport ValidateAsDebtor(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting debtor financial institution validation");
            var name = parentName.Add("FinancialInstitution");
            return new ValidationReport
            (
                financialInstitution.CheckDoesExist(config, name),
                financialInstitution.ValidateSwiftFormat(config, name),
                financialInstitution.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateOnNotNull(
            this IFinancialInstitution financialInstitution,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // There is no switch on payment type here, unlike the creditor side, so these rules
            // apply unchanged to every type. CheckBankOrBic reports both-set and neither-set with
            // one message.
            if (financialInstitution != null)
            {
                return new ValidationReport
                (
                        financialInstitution.Name.CheckDoesNotExist(config, name.Add("Name")),
                        financialInstitution.Address.CheckDoesNotExist(config, name.Add("Address")),
                        financialInstitution.PostalAccount.CheckDoesNotExist(config, name.Add("PostalAccount")),
                        financialInstitution.Bic.CheckBicFormat(config, name.Add("Bic")),
                        financialInstitution.BankCode.CheckBankCodeFormat(config, name.Add("BankCode")),
                        financialInstitution.CheckBankOrBic(config, name),
                        financialInstitution.CheckBankCodeType(config, name.Add("BankCodeType"))
                );
            }
            else
            {
                return ValidationReport.Empty;
            }
        }
    }
}
