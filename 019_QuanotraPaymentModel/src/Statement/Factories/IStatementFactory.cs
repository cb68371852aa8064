/*
 * Builds a single IStatement entry.
 */
using Quanotra.Payment.Model.Payment;

using System;

namespace Quanotra.Payment.Model.Statement.Factories
{
    public interface IStatementFactory
    {
        /// <summary>
        /// The amount comes from IAmountInfoFactory. bookingDate is not nullable, unlike the report
        /// dates.
        /// </summary>
        IStatement Create(
            string transactionIdentification,
            bool isCredit,
            DateTime bookingDate,
            IParty counterParty,
            IAmountInfo amount,
            IRemittanceInformation remittanceInformation
        );
    }
}
