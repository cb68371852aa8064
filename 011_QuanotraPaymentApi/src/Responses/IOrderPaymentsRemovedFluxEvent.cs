/*
 * Flux event naming an order by Guid and identifications of payments removed.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrderPaymentsRemovedFluxEvent : IFluxEvent
	{
		Guid OrderId { get; }

		IEnumerable<string> PaymentsIdentifications { get; }
	}
}
