/*
 * Rebuilds an atomic payment, with its type-specific fields decided by the payment type alone. A
 * switch chooses the local instrument, the charge bearer, the payment method and, for SEPA, the
 * service level. The other fields are copied from the incoming payment. The incoming local
 * instrument and payment method are never read, so for those two fields only the type counts.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    /// <summary>
    /// Sets the payment method, local instrument, service level and charge bearer that the Swiss
    /// payment standards give each payment type; the payment keeps everything else.
    /// </summary>
    internal sealed class PaymentTypeFactory : IPaymentTypeFactory
    {
        public IAtomicPayment AddTypeInformation(PaymentTypes paymentType, IAtomicPayment payment)
        {
            // Transfer is the default; only cheques and postal orders switch to Chk.
            var paymentMethod = PaymentMethods.Trf;
            string localInstrument = null;
            // Only SEPA replaces the incoming service level, with Sepa; every other type keeps the
            // value the payment already had.
            var serviceLevel = payment.ServiceLevel;
            // Only cheques, foreign currency and international payments let the debtor choose who
            // bears the charges.
            string chargeBearer = null;

            // Types with no case, DomesticPayment among them, end with Trf, no local instrument
            // and no charge bearer, so any charge bearer the payment carried is dropped.
            switch (paymentType)
            {
                case PaymentTypes.IsrPayment:
                    localInstrument = LocalInstruments.Ch01;
                    break;
                case PaymentTypes.PostalIsPayment:
                    localInstrument = LocalInstruments.Ch02;
                    break;
                case PaymentTypes.BankIsPayment:
                    localInstrument = LocalInstruments.Ch03;
                    break;
                case PaymentTypes.DomesticForeignCurrencyPayment:
                case PaymentTypes.InternationalPayment:
                    chargeBearer = payment.ChargeBearer;
                    break;
                case PaymentTypes.SepaPayment:
                    serviceLevel = ServiceLevels.Sepa;
                    // SEPA always gets Slev, whatever charge bearer the caller passed.
                    chargeBearer = ChargeBearers.Slev;
                    break;
                case PaymentTypes.ChequePayment:
                    paymentMethod = PaymentMethods.Chk;
                    chargeBearer = payment.ChargeBearer;
                    break;
                case PaymentTypes.DomesticPostalOrderPayment:
                    paymentMethod = PaymentMethods.Chk;
                    localInstrument = LocalInstruments.Cpp;
                    break;
            }

            // A new payment is created instead of changing the old one. The type string is written
            // again from paymentType, so a different type string on the input is replaced.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(
                payment.Identification,
                paymentType.ToString(),
                payment.Debtor,
                payment.Creditor,
                payment.Amount,
                payment.Currency,
                payment.RemittanceInformation,
                payment.RequestedExecutionDate,
                localInstrument,
                chargeBearer,
                serviceLevel,
                paymentMethod,
                payment.Reason
            );
        }
    }
}
