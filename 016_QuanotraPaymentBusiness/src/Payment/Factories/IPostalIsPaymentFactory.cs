/*
 * Contract for building one atomic payment to a creditor given by name, address and postal
 * account, with a currency and a nullable amount and date.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IPostalIsPaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                string creditorName,
                IAddress creditorAddress,
                string creditorPostalAccount,
                decimal? amount,
                string currency,
                System.DateTime? requestedExecutionDate,
                string communication,
                string reason
            );
    }
}
