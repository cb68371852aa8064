/*
 * Describes one booked entry with its counterparty and amount.
 */
using Quanotra.Payment.Model.Payment;

using System;

namespace Quanotra.Payment.Model.Statement
{
    public interface IStatement
    {
        string TransactionIdentification { get; }

        bool IsCredit { get; }

        DateTime BookingDate { get; }

        IParty CounterParty { get; }

        IAmountInfo Amount { get; }

        /// <summary>
        /// The property name is spelled RemittanceInformartion, so implementers must match that
        /// spelling.
        /// </summary>
        IRemittanceInformation RemittanceInformartion { get; }
    }
}
