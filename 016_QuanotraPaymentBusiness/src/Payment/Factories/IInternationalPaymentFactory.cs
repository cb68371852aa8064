/*
 * Contract for building one atomic payment between two parties, with a currency, a charge bearer,
 * a communication and a reason. The amount and date are optional.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IInternationalPaymentFactory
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
