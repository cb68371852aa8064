/*
 * Event response type carrying atomic payments alongside a single payment status value for the
 * whole set.
 */
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Model.Payment;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
	public interface IPaymentsContentEvent : IEvent
	{
		PaymentStatuses Status { get; }

		IEnumerable<IAtomicPayment> Payments { get; }
	}
}
