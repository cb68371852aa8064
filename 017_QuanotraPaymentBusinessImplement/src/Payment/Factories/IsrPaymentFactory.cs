/*
 * Builds an ISR payment. The creditor account is made from the ISR number, and the remittance
 * information is made from the ISR reference number instead of free text.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class IsrPaymentFactory : IIsrPaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, string creditorName, IAddress creditorAddress,
            string isrNumber, decimal? amount, string currency, DateTime? requestedExecutionDate, string isrReferenceNumber,
            string reason)
        {
            // Both numbers go as they are to IAccountFactory and IRemittanceInformationFactory. No
            // charge bearer is passed, and the type step adds local instrument Ch01.
            return PaymentTypes.IsrPayment.Create(identification, debtor,
                PaymentFactoryExtensions.CreateCreditor(creditorName, creditorAddress,
                    InterfaceProvider.Provide<IAccountFactory>().CreateFromNumber(isrNumber)),
                amount, currency, null, requestedExecutionDate,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromReferenceNumber(isrReferenceNumber), reason);
        }
    }
}
