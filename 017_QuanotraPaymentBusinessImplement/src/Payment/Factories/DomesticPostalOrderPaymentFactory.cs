/*
 * Builds a domestic postal order payment for a creditor given only by name and address, with no
 * account.
 */
using System;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticPostalOrderPaymentFactory : IDomesticPostalOrderPaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, string creditorName, IAddress creditorAddress,
            decimal? amount, DateTime? requestedExecutionDate, string communication, string reason)
        {
            // The currency is always CHF and no charge bearer is set. The type step then marks the
            // payment Chk with local instrument Cpp.
            return PaymentTypes.DomesticPostalOrderPayment.Create(identification, debtor,
                PaymentFactoryExtensions.CreateCreditor(creditorName, creditorAddress, null), amount, "CHF", null,
                requestedExecutionDate, communication.ToCommunication(), reason);
        }
    }
}
