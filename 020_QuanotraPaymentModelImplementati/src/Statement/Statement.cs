/*
 * Records one booked transaction: identification, credit flag, booking date, counterparty, amount
 * and remittance information. IsCredit and BookingDate are non-nullable, so every statement
 * carries both. The remittance value is exposed as RemittanceInformartion, which is also its JSON
 * key when a report is exported.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Statement;
using System;

namespace Quanotra.Payment.Model.Implementation.Statement {
    internal class Statement : IStatement {
        public Statement(string transactionIdentification, bool isCredit, DateTime bookingDate, IParty counterParty, IAmountInfo amount, IRemittanceInformation remittanceInformartion) {
            this.TransactionIdentification = transactionIdentification;
            this.IsCredit = isCredit;
            this.BookingDate = bookingDate;
            this.CounterParty = counterParty;
            this.Amount = amount;
            this.RemittanceInformartion = remittanceInformartion;
        }

        public string TransactionIdentification { get; }
        public bool IsCredit { get; }
        public DateTime BookingDate { get; }
        public IParty CounterParty { get; }
        public IAmountInfo Amount { get; }
        public IRemittanceInformation RemittanceInformartion { get; }
    }
}
