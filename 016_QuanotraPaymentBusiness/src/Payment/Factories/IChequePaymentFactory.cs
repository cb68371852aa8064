/*
 * Contract for building one atomic payment whose creditor is given as a name and an address rather
 * than a party. It also takes a currency, a charge bearer and a nullable amount and date.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IChequePaymentFactory
    {
        IAtomicPayment Create
            (
                string identification,
                IParty debtor,
                string creditorName,
                IAddress creditorAddress,
                decimal? amount,
                string currency,
                string chargeBearer,
                System.DateTime? requestedExecutionDate,
                string communication,
                string reason
            );
    }
}
