/*
 * Describes a statement for one owner over an optional date range.
 */
using Quanotra.Payment.Model.Payment;

using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Statement
{
    public interface IStatementReport
    {
        string Identification { get; }

        int SequenceNo { get; }

        IParty Owner { get; }

        DateTime? FromDate { get; }

        DateTime? ToDate { get; }

        IBalance Balance { get; }

        IEnumerable<IStatement> Statements { get; }
    }
}
