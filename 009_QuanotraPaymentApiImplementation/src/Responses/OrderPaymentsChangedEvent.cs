/*
 * Event of type OrderPaymentsChanged. It reports that the payments listed by their string
 * identifications, within the order with the given GUID, now have one new status, PaymentStatuses.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Engine.Payment;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class OrderPaymentsChangedEvent : Event
    {
        public OrderPaymentsChangedEvent(Guid orderId, IEnumerable<String> paymentsIdentifications, PaymentStatuses newStatus) : base(EventTypes.OrderPaymentsChanged)
        {
            this.OrderId = orderId;
            this.PaymentsIdentifications = paymentsIdentifications;
            this.NewStatus = newStatus;
        }

        public Guid OrderId { get; }

        public IEnumerable<string> PaymentsIdentifications { get; }

        public PaymentStatuses NewStatus { get; }
    }
}
