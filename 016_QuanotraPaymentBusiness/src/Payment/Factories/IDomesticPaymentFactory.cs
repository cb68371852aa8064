/*
 * Contract for building one atomic payment between debtor and creditor parties, with a currency, a
 * communication, a reason and a nullable amount and date.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IDomesticPaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                IParty creditor,
                decimal? amount,
                string currency,
                System.DateTime? requestedExecutionDate,
                string communication,
                string reason
            );
    }
}
