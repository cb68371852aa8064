/*
 * Contract for building one atomic payment between two parties. It takes no currency parameter and
 * uses a creditor reference in place of a communication.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface ISepaPaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                IParty creditor,
                decimal? amount,
                System.DateTime? requestedExecutionDate,
                string creditorReference,
                string reason
            );
    }
}
