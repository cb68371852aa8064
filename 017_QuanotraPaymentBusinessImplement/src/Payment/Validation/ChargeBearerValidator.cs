/*
 * Validates the charge-bearer code against the payment type in config. Types that take a bearer
 * require it and limit it to a fixed set of ChargeBearers values, while every other type must
 * leave it out. The presence and allowed-value results are joined into one report under the parent
 * name plus ChargeBearer.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class ChargeBearerValidator
    {
        public static ValidationReport Validate(
            this string chargeBearer,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting charge bearer validation");
            ValidationReportFieldName name = parentName.Add("ChargeBearer");
            switch (config.PaymentType)
            {
                // Cheque, domestic foreign-currency and international payments accept a bearer
                // borne by the debtor, borne by the creditor, or shared.
                case PaymentTypes.ChequePayment:
                case PaymentTypes.DomesticForeignCurrencyPayment:
                case PaymentTypes.InternationalPayment:
                    return new ValidationReport
                    (
                        chargeBearer.CheckDoesExist(config, name),
                        chargeBearer.CheckEqual(
                            config,
                            name,
                            ChargeBearers.BorneByDebtor,
                            ChargeBearers.BorneByCreditor,
                            ChargeBearers.Shared
                        )
                    );
                // SEPA needs the bearer, and only Slev is accepted.
                case PaymentTypes.SepaPayment:
                    return new ValidationReport
                    (
                        chargeBearer.CheckDoesExist(config, name),
                        chargeBearer.CheckEqual(config, name, ChargeBearers.Slev)
                    );
                // Every payment type not listed above, such as DomesticPayment, IsrPayment or
                // DomesticPostalOrderPayment, goes to CheckDoesNotExist.
                default:
                    return chargeBearer.CheckDoesNotExist(config, name);
            }
        }
    }
}
