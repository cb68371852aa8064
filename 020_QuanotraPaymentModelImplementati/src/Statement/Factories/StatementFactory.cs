/*
 * Builds Statement objects from unchanged arguments; the remittance information ends up in the
 * property spelled RemittanceInformartion.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;
using System;

namespace Quanotra.Payment.Model.Implementation.Statement.Factories {
    internal class StatementFactory : IStatementFactory {
        public IStatement Create(string transactionIdentification, bool isCredit, DateTime bookingDate, IParty counterParty, IAmountInfo amount, IRemittanceInformation remittanceInformation) {
            return new Statement(transactionIdentification, isCredit, bookingDate, counterParty, amount, remittanceInformation);
        }
    }
}
