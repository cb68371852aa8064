/*
 * Validates the currency code: it is checked for SWIFT format and presence, and a present code is
 * then limited by payment type to the allowed codes. The results go into one report under the
 * parent name plus Currency.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class CurrencyValidator
    {
        public static ValidationReport ValidateAsCurrency(
            this String currency,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting currency validation");
            var name = parentName.Add("Currency");
            return new ValidationReport
            (
                currency.CheckSwiftFormat(config, name),
                currency.CheckDoesExist(config, name),
                currency.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateOnNotNull(
            this String currency,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            if (currency != null)
            {
                // The switch has no default, so unlisted types such as ChequePayment and
                // InternationalPayment fall through to the empty report. They accept any code that
                // passes the format and presence checks.
                switch (config.PaymentType)
                {
                    // Slip and domestic payments accept the franc or the euro code.
                    case PaymentTypes.PostalIsPayment:
                    case PaymentTypes.BankIsPayment:
                    case PaymentTypes.IsrPayment:
                    case PaymentTypes.DomesticPayment:
                        return currency.CheckEqual(
                            config,
                            name,
                            CurrencyCodes.SwissFranc,
                            CurrencyCodes.Euro
                        );
                    // SEPA is limited to euro.
                    case PaymentTypes.SepaPayment:
                        return currency.CheckEqual(
                            config,
                            name,
                            CurrencyCodes.Euro
                        );
                    // Postal orders accept only the franc code.
                    case PaymentTypes.DomesticPostalOrderPayment:
                        return currency.CheckEqual(
                            config,
                            name,
                            CurrencyCodes.SwissFranc
                        );
                    // DomesticForeignCurrencyPayment takes any three-letter code other than francs
                    // and euro.
                    case PaymentTypes.DomesticForeignCurrencyPayment:
                        // The two checks report independently, so a code can fail either or both.
                        // For example, a two-letter code that differs from the franc and euro
                        // codes fails only CheckExactLength(3).
                        return new ValidationReport
                        (
                            currency.CheckNotEqual(
                                config,
                                name,
                                CurrencyCodes.SwissFranc,
                                CurrencyCodes.Euro
                            ),
                            currency.CheckExactLength(3, config, name)
                        );
                }
            }
            return ValidationReport.Empty;
        }
    }
}
