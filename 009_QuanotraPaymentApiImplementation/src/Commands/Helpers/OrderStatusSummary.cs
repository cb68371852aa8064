/*
 * Collects, for a single order id, the payment identifications reported as accepted and as
 * rejected.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands.Helpers
{
	internal class OrderStatusSummary
	{
		public OrderStatusSummary(Guid orderId)
			: this(orderId, new List<string>(), new List<string>())
		{
		}

		/// <summary>
		/// Both sequences must really be List&lt;string&gt;: they are cast, not copied, so the
		/// summary grows the caller's lists.
		/// </summary>
		public OrderStatusSummary(Guid orderId, IEnumerable<string> acceptedPayments, IEnumerable<string> rejectedPayments)
		{
			this.OrderId = orderId;

			this.acceptedPayments = (List<string>)acceptedPayments;
			this.rejectedPayments = (List<string>)rejectedPayments;
		}

		/// <summary>
		/// Appends in the given order with no check for duplicates; the properties expose these
		/// same live lists.
		/// </summary>
		public void AddAcceptedPayments(params string[] paymentIdentifications)
		{
			this.acceptedPayments.AddRange(paymentIdentifications);
		}

		public void AddRejectedPayments(params string[] paymentIdentifications)
		{
			this.rejectedPayments.AddRange(paymentIdentifications);
		}

		public Guid OrderId { get; }
		public IEnumerable<string> AcceptedPayments { get { return this.acceptedPayments; } }
		public IEnumerable<string> RejectedPayments { get { return this.rejectedPayments; } }

		List<string> acceptedPayments;
		List<string> rejectedPayments;
	}
}
