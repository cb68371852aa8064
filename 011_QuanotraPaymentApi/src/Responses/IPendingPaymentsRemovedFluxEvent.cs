/*
 * Flux event listing only the string identifications of removed pending payments.
 */
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IPendingPaymentsRemovedFluxEvent : IFluxEvent
	{
		IEnumerable<string> PaymentsIdentifications { get; }
	}
}
