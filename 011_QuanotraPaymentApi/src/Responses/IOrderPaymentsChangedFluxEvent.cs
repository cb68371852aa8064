/*
 * Flux event naming an order, the identifications of the affected payments, and one new status
 * value given for all of them together.
 */
using Quanotra.Payment.Engine.Payment;

using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IOrderPaymentsChangedFluxEvent : IFluxEvent
	{
		Guid OrderId { get; }

		IEnumerable<string> PaymentsIdentifications { get; }

		PaymentStatuses NewPaymentsStatus { get; }
	}
}
