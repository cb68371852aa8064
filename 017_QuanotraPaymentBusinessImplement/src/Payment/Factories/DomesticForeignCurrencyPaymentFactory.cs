/*
 * Builds a domestic foreign-currency payment in whatever currency the caller passes, with
 * free-text communication.
 */
using System;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticForeignCurrencyPaymentFactory : IDomesticForeignCurrencyPaymentFactory
    {
        public IAtomicPayment Create(string identification, IParty debtor, IParty creditor, decimal? amount, string currency,
            string chargeBearer, DateTime? requestedExecutionDate, string communication, string reason)
        {
            // The charge bearer passed here is kept, because the type step copies it back for this
            // type.
            return PaymentTypes.DomesticForeignCurrencyPayment.Create(identification, debtor, creditor, amount, currency,
                chargeBearer, requestedExecutionDate, communication.ToCommunication(), reason);
        }
    }
}
