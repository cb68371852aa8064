/*
 * The single-type payment factories build their payments through these helpers. The helpers build
 * the creditor party, the remittance information and a first untyped payment. That payment then
 * goes to IPaymentTypeFactory, which rebuilds it with the fields its type requires.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    /// <summary>
    /// What the payment factories of the single types share: the creditor built from a name, an
    /// address and an account, and the payment typed by IPaymentTypeFactory.
    /// </summary>
    internal static class PaymentFactoryExtensions
    {
        public static IParty CreateCreditor(string name, IAddress address, IAccount account)
        {
            return InterfaceProvider.Provide<IPartyFactory>().Create(name, address, account, null);
        }

        public static IAtomicPayment Create(this PaymentTypes paymentType, string identification, IParty debtor,
            IParty creditor, decimal? amount, string currency, string chargeBearer, DateTime? requestedExecutionDate,
            IRemittanceInformation remittanceInformation, string reason)
        {
            // The first payment is created with null local instrument, service level and payment
            // method, and AddTypeInformation fills these in. Both calls are needed, and callers
            // receive the second result. The enum name, such as "SepaPayment", becomes the type
            // string.
            var payment = InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(identification, paymentType.ToString(),
                debtor, creditor, amount, currency, remittanceInformation, requestedExecutionDate, null, chargeBearer,
                null, null, reason);
            return InterfaceProvider.Provide<IPaymentTypeFactory>().AddTypeInformation(paymentType, payment);
        }

        public static IRemittanceInformation ToCommunication(this string communication)
        {
            // As an extension on string, this also runs when the communication is null; the
            // factory decides what null or empty text becomes.
            return InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCommunication(communication);
        }
    }
}
