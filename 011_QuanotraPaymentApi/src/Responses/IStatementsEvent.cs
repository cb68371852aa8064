/*
 * Event response type carrying a sequence of statement reports from the model.
 */
using Quanotra.Payment.Model.Statement;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IStatementsEvent : IEvent
	{
		IEnumerable<IStatementReport> Statements { get; }
	}
}
