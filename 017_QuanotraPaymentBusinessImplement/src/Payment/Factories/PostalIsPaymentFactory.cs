/*
 * Builds a postal IS payment. The creditor account is made from the postal account number, and the
 * remittance information is free text.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class PostalIsPaymentFactory : IPostalIsPaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, string creditorName, IAddress creditorAddress,
            string creditorPostalAccount, decimal? amount, string currency, DateTime? requestedExecutionDate,
            string communication, string reason)
        {
            // No charge bearer is passed, and the type step sets local instrument Ch02 and would
            // drop a charge bearer anyway; the currency is the caller's.
            return PaymentTypes.PostalIsPayment.Create(identification, debtor,
                PaymentFactoryExtensions.CreateCreditor(creditorName, creditorAddress,
                    InterfaceProvider.Provide<IAccountFactory>().CreateFromNumber(creditorPostalAccount)),
                amount, currency, null, requestedExecutionDate, communication.ToCommunication(), reason);
        }
    }
}
