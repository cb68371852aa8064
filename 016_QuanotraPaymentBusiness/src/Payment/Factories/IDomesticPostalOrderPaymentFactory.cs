/*
 * Contract for building one atomic payment to a creditor given by name and address. It takes no
 * currency parameter, and the amount and date are nullable.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IDomesticPostalOrderPaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                string creditorName,
                IAddress creditorAddress,
                decimal? amount,
                System.DateTime? requestedExecutionDate,
                string communication,
                string reason
            );
    }
}
