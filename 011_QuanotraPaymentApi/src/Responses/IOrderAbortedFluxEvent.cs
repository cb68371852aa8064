/*
 * Flux event identifying, by its Guid, an order that was aborted.
 */
using System;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrderAbortedFluxEvent : IFluxEvent
	{
		Guid OrderId { get; }
	}
}
