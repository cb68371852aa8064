/*
 * Contract for building one atomic payment between two parties, with a currency and a charge
 * bearer. The amount and execution date are nullable and may be absent.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IDomesticForeignCurrencyPaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                IParty creditor,
                decimal? amount,
                string currency,
                string chargeBearer,
                System.DateTime? requestedExecutionDate,
                string communication,
                string reason
            );
    }
}
