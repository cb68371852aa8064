/*
 * Flux event identifying, by its Guid, an order that was archived.
 */
using System;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrderArchivedFluxEvent : IFluxEvent
	{
		Guid OrderId { get; }
	}
}
