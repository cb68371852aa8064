/*
 * Builds IStatementReport from an owner, an optional period, a balance and statement entries, and
 * inherits IJsonSerializable for that type.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;

using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Statement.Factories
{
    public interface IStatementReportFactory : IJsonSerializable<IStatementReport>
    {
        /// <summary>
        /// fromDate and toDate are nullable, and sequenceNo is a plain int.
        /// </summary>
        IStatementReport Create(
            string identification,
            int sequenceNo,
            IParty owner,
            DateTime? fromDate,
            DateTime? toDate,
            IBalance balance,
            IEnumerable<IStatement> statements
        );
    }
}
