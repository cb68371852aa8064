/*
 * Builds the debtor part of a payment report under the field path "Debtor". A null debtor yields
 * only the existence error, because ValidateOnNotNull then returns an empty report and no nested
 * check touches null. A present debtor gets name format, presence and length checks and the
 * address warning. Its account and financial institution checks are merged into the same report.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    /// <summary>
    /// The debtor is the paying party; it must exist, with a name of at most 70 characters. An
    /// address only draws a warning.
    /// </summary>
    internal static class DebtorValidator
    {
        public static ValidationReport ValidateAsDebtor(
            this IParty debtor,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting debtor validation");

            var name = parentName.Add("Debtor");

            return new ValidationReport(
                debtor.CheckDoesExist(config, name),
                debtor.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateOnNotNull(
            this IParty debtor,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (debtor != null)
            {
                // The address is both format-checked and flagged by CheckShouldNotExist, so an
                // address that passes the format rules still draws a warning. Account and
                // financial institution receive the debtor path itself, not one extended by a
                // field name.
                return new ValidationReport(
                    debtor.Name.CheckSwiftFormat(config, name.Add(nameof(debtor.Name))),
                    debtor.Address.ValidateSwiftFormat(config, name.Add(nameof(debtor.Address))),
                    debtor.Name.CheckDoesExist(config, name.Add(nameof(debtor.Name))),
                    debtor.Name.CheckMaxLength(70, config, name.Add(nameof(debtor.Name))),
                    debtor.Address.CheckShouldNotExist(config, name.Add(nameof(debtor.Address))),
                    debtor.Account.ValidateAsDebtor(config, name),
                    debtor.FinancialInstitution.ValidateAsDebtor(config, name)
                );
            }

            return ValidationReport.Empty;
        }
    }
}
