/*
 * Event of type Statements that carries a sequence of statement reports. Its identification and
 * type come from the Event base class.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.Statement;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class StatementsEvent : Event
    {
        public StatementsEvent(IEnumerable<IStatementReport> statements) : base(EventTypes.Statements)
        {
            this.Statements = statements;
        }

        public IEnumerable<IStatementReport> Statements { get; }
    }
}
