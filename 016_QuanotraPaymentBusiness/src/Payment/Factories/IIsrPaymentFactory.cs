/*
 * Contract for building one atomic payment to a creditor given by name and address. It takes an
 * ISR number and reference number instead of a communication text.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IIsrPaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                string creditorName,
                IAddress creditorAddress,
                string isrNumber,
                decimal? amount,
                string currency,
                System.DateTime? requestedExecutionDate,
                string isrReferenceNumber,
                string reason
            );
    }
}
