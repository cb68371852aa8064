/*
 * Builds a domestic payment from a debtor, a creditor and free-text communication.
 */
using System;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticPaymentFactory : IDomesticPaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, IParty creditor, decimal? amount, string currency,
            DateTime? requestedExecutionDate, string communication, string reason)
        {
            // No charge bearer is passed. DomesticPayment has no case in PaymentTypeFactory, so
            // the payment stays a Trf transfer with no local instrument.
            return PaymentTypes.DomesticPayment.Create(identification, debtor, creditor, amount, currency, null,
                requestedExecutionDate, communication.ToCommunication(), reason);
        }
    }
}
