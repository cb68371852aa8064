/*
 * Immutable event reporting one status shared by a set of payment identifiers, tagged as a
 * PaymentStatus event through the base Event constructor.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Engine.Queues;

namespace Quanotra.Payment.Api.Implementation.Responses
{
	internal sealed class PaymentsStatusEvent : Event, IPaymentsStatusEvent
	{
		public PaymentsStatusEvent(PaymentStatuses paymentStatus, IEnumerable<string> paymentsIdentifications) : base(EventTypes.PaymentStatus)
		{
			this.PaymentStatus = paymentStatus;
			// Keeps the caller's sequence reference without enumerating it, so a lazy sequence
			// runs only when a consumer iterates it.
			this.PaymentsIdentifications = paymentsIdentifications;
		}

		public PaymentStatuses PaymentStatus { get; }

		/// <summary>
		/// Gets the payments identifications.
		/// </summary>
		public IEnumerable<string> PaymentsIdentifications { get; }

	}
}
