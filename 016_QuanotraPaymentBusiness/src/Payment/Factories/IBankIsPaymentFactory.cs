/*
 * Contract for building one atomic payment from an identification, debtor and creditor parties, an
 * optional amount and execution date, a currency, a communication and a reason.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IBankIsPaymentFactory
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
