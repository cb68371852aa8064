/*
 * Flux event carrying full atomic payments added, while removal carries only identifications.
 */
using Quanotra.Payment.Model.Payment;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IPendingPaymentsAddedFluxEvent : IFluxEvent
	{
		IEnumerable<IAtomicPayment> Payments { get; }
	}
}
