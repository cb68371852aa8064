/*
 * Holds a statement report for one owner: a required sequence number, an optional date range, a
 * balance and the statements it contains.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Statement;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Implementation.Statement {
    internal class StatementReport : IStatementReport {
        public StatementReport(string identification, int sequenceNo, IParty owner, DateTime? fromDate, DateTime? toDate, IBalance balance, IEnumerable<IStatement> statements) {
            this.Identification = identification;
            this.SequenceNo = sequenceNo;
            this.Owner = owner;
            this.FromDate = fromDate;
            this.ToDate = toDate;
            this.Balance = balance;
            // The given sequence is stored, not copied; a deferred query passed in runs again each
            // time Statements is enumerated.
            this.Statements = statements;
        }

        public string Identification { get; }
        public int SequenceNo { get; }
        public IParty Owner { get; }
        public DateTime? FromDate { get; }
        public DateTime? ToDate { get; }
        public IBalance Balance { get; }
        public IEnumerable<IStatement> Statements { get; }
    }
}
