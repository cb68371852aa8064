/*
 * Validates the debtor's account the same way for every payment type. The account goes through
 * CheckDoesExist and ValidateSwiftFormat, and when non-null it must hold an IBAN or an account
 * number, not both, and no Codeline. Field names are the parent name plus Account.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class DebtorAccountValidator
    {
        public static ValidationReport ValidateAsDebtor(
            this IAccount account,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting debtor account validation");
            var name = parentName.Add("Account");
            return new ValidationReport
            (
                account.CheckDoesExist(config, name),
                account.ValidateSwiftFormat(config, name),
                account.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateOnNotNull(
            this IAccount account,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (account != null)
            {
                // Iban gets CheckShouldExist alongside CheckIbanOrNumber, so an account given by
                // Number alone goes through both. The IBAN format check is skipped when Iban is
                // null.
                return new ValidationReport
                (
                    account.Iban.CheckShouldExist(config, name.Add("Iban")),
                    account.Iban.CheckIbanFormat(config, name.Add("Iban")),
                    account.Codeline.CheckDoesNotExist(config, name.Add("Codeline")),
                    account.CheckIbanOrNumber(config, name)
                );
            }
            else
            {
                return ValidationReport.Empty;
            }
        }
    }
}
