/*
 * Validates the creditor's account against the payment type in config. ValidateAsCreditor joins
 * three reports: whether the account may or must exist, ValidateSwiftFormat, and, for a non-null
 * account only, type rules on which of Iban, Number and Codeline are set, plus format checks.
 * Field names are built from the parent name plus Account, with Iban, Number or Codeline appended
 * for single-field errors.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class CreditorAccountValidator
    {
        public static ValidationReport ValidateAsCreditor(
            this IAccount account,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting creditor account validation");
            ValidationReportFieldName name = parentName.Add("Account");
            return new ValidationReport
            (
                account.ValidateExistance(config, name),
                account.ValidateSwiftFormat(config, name),
                account.ValidateOnNotNull(config, name)
            );
        }

        /// <summary>
        /// For ChequePayment and DomesticPostalOrderPayment the account must be absent. Every other type requires it.
        /// </summary>
        private static ValidationReport ValidateExistance(
            this IAccount account,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            switch (config.PaymentType)
            {
                case PaymentTypes.ChequePayment:
                case PaymentTypes.DomesticPostalOrderPayment:
                    return account.CheckDoesNotExist(config, name);
                default:
                    return account.CheckDoesExist(config, name);
            }
        }

        private static ValidationReport ValidateOnNotNull(
            this IAccount account,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Every sub-check below goes into one report, so an account can collect several errors
            // at once. Codeline gets both an existence rule and a fixed length of 27, and the IBAN
            // format check is skipped when Iban is null.
            if (account != null)
            {
                return new ValidationReport
                (
                    account.ValidateOnType(config, name),
                    account.Codeline.ValidateCodelineExistance(config, name.Add("Codeline")),
                    account.Codeline.CheckExactLength(27, config, name.Add("Codeline")),
                    account.Iban.CheckIbanFormat(config, name.Add("Iban"))
                );
            }
            else
            {
                return ValidationReport.Empty;
            }
        }

        private static ValidationReport ValidateOnType(
            this IAccount account,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            switch (config.PaymentType)
            {
                // For these two slip types the creditor is named by a postal account number: Iban
                // must be absent, and Number must be present and in postal account format.
                // Codeline is already forbidden for them by ValidateCodelineExistance.
                case PaymentTypes.PostalIsPayment:
                case PaymentTypes.IsrPayment:
                    return new ValidationReport
                    (
                        account.Iban.CheckDoesNotExist(config, name.Add("Iban")),
                        account.Number.CheckDoesExist(config, name.Add("Number")),
                        account.Number.CheckPostalAccountFormat(config, name.Add("Number"))
                    );
                // These types accept an IBAN or an account number, but not both and not neither.
                case PaymentTypes.DomesticPayment:
                case PaymentTypes.DomesticForeignCurrencyPayment:
                case PaymentTypes.InternationalPayment:
                    return account.CheckIbanOrNumber(config, name);
                // BankIsPayment also accepts a codeline, and exactly one of the three may be set.
                case PaymentTypes.BankIsPayment:
                    return account.CheckIsUnique(config, name);
                // SEPA accepts only an IBAN.
                case PaymentTypes.SepaPayment:
                    return new ValidationReport
                    (
                        account.Iban.CheckDoesExist(config, name.Add("Iban")),
                        account.Number.CheckDoesNotExist(config, name.Add("Number"))
                    );
                // Remaining types get no field rules here, including ChequePayment and
                // DomesticPostalOrderPayment, for which ValidateExistance already requires the
                // account to be absent.
                default:
                    return ValidationReport.Empty;
            }
        }

        /// <summary>
        /// The codeline must be absent for every type except BankIsPayment, where it is optional.
        /// </summary>
        private static ValidationReport ValidateCodelineExistance(
            this string codeline,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (config.PaymentType != PaymentTypes.BankIsPayment)
            {
                return codeline.CheckDoesNotExist(config, name);
            }
            else
            {
                return ValidationReport.Empty;
            }
        }
    }
}
