/*
 * Declares how an IAtomicPayment is assembled from parties, amount, remittance data and payment
 * settings, and inherits IJsonSerializable for that type.
 */
using System;

using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IAtomicPaymentFactory : IJsonSerializable<IAtomicPayment>
    {
        /// <summary>
        /// The parameter order differs from the property order on IAtomicPayment. Because
        /// localInstrument, chargeBearer, serviceLevel, paymentMethod and reason are consecutive
        /// strings, the compiler cannot catch two of them being swapped. Amount and
        /// requestedExecutionDate are nullable.
        /// </summary>
        IAtomicPayment Create(
            string identification,
            string type,
            IParty debtor,
            IParty creditor,
            decimal? amount,
            string currency,
            IRemittanceInformation remittanceInformation,
            DateTime? requestedExecutionDate,
            string localInstrument,
            string chargeBearer,
            string serviceLevel,
            string paymentMethod,
            string reason
        );
    }
}
