/*
 * Validates the creditor party: it is passed to CheckDoesExist, and when present its name,
 * address, account and bank are checked under the parent name plus Creditor. The account and bank
 * checks go to CreditorAccountValidator and CreditorFinancialInstitutionValidator, which append
 * their own field segment. All results are merged into one report.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class CreditorValidator
    {
        public static ValidationReport ValidateAsCreditor(
            this IParty creditor,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting creditor validation");
            var name = parentName.Add("Creditor");
            return new ValidationReport
            (
                creditor.CheckDoesExist(config, name),
                creditor.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateOnNotNull(
            this IParty creditor,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (creditor != null)
            {
                // Name is checked for SWIFT format and a maximum length of 70, and separately for
                // presence. Address.Validate receives the creditor path rather than a path ending
                // in Address.
                return new ValidationReport
                (
                    creditor.Name.CheckSwiftFormat(config, name.Add("Name")),
                    creditor.ValidateNameAndAddressExistance(config, name),
                    creditor.Name.CheckMaxLength(70, config, name.Add("Name")),
                    creditor.Address.Validate(config, name),
                    creditor.Account.ValidateAsCreditor(config, name),
                    creditor.FinancialInstitution.ValidateAsCreditor(config, name)
                );
            }
            return ValidationReport.Empty;
        }

        private static ValidationReport ValidateNameAndAddressExistance(
            this IParty creditor,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // PostalIsPayment uses CheckShouldExist for name and address, while every other type
            // uses CheckDoesExist, so any difference between the two rests in those helpers.
            if (config.PaymentType == PaymentTypes.PostalIsPayment)
            {
                return new ValidationReport
                (
                    creditor.Name.CheckShouldExist(config, name.Add("Name")),
                    creditor.Address.CheckShouldExist(config, name.Add("Address"))
                );
            }
            else
            {
                return new ValidationReport
                (
                    creditor.Name.CheckDoesExist(config, name.Add("Name")),
                    creditor.Address.CheckDoesExist(config, name.Add("Address"))
                );
            }
        }
    }
}
