/*
 * Flux event naming an order by Guid and identifications of payments added.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrderPaymentsAddedFluxEvent : IFluxEvent
	{
		Guid OrderId { get; }

		IEnumerable<string> PaymentsIdentifications { get; }
	}
}
