/*
 * Builds a cheque payment whose creditor is made from a name and an address with no account.
 */
using System;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class ChequePaymentFactory : IChequePaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, string creditorName, IAddress creditorAddress,
            decimal? amount, string currency, string chargeBearer, DateTime? requestedExecutionDate, string communication,
            string reason)
        {
            // The caller's charge bearer is kept by the type step for cheques, which also sets
            // payment method Chk. The communication text becomes remittance information through
            // ToCommunication.
            return PaymentTypes.ChequePayment.Create(identification, debtor,
                PaymentFactoryExtensions.CreateCreditor(creditorName, creditorAddress, null), amount, currency, chargeBearer,
                requestedExecutionDate, communication.ToCommunication(), reason);
        }
    }
}
