/*
 * Immutable event pairing one payment's content with its status, tagged as a PaymentContent event
 * through the base Event constructor; both values are set once in the constructor.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Api.Implementation.Responses
{
	internal sealed class PaymentContentEvent : Event, IPaymentContentEvent
	{
		public PaymentContentEvent(		PaymentStatuses		paymentStatus,
																	IAtomicPayment		paymentContent) : base(EventTypes.PaymentContent)
		{
			// Stored exactly as passed, with no null check.
			this.PaymentContent	= paymentContent;
			this.PaymentStatus	= paymentStatus;
		}

		public PaymentStatuses PaymentStatus { get; }

		/// <summary>
		/// Get the payment content.
		/// </summary>
		public IAtomicPayment PaymentContent { get; }
	}
}
