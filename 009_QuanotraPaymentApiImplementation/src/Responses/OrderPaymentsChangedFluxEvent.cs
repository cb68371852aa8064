/*
 * Event reporting that the listed payments of one order now share a single new status, given as a
 * PaymentStatuses value, sent on the Boarding flux as OrderPaymentsChanged. Each event carries one
 * status, so payments moving to different statuses need separate events.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Engine.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class OrderPaymentsChangedFluxEvent : FluxEvent, IOrderPaymentsChangedFluxEvent
    {
        public OrderPaymentsChangedFluxEvent(Guid orderId, IEnumerable<string> paymentsIdentifications, PaymentStatuses newPaymentsStatus) : base(FluxTypes.Boarding, FluxEventTypes.OrderPaymentsChanged)
        {
            this.OrderId = orderId;
            this.PaymentsIdentifications = paymentsIdentifications;
            this.NewPaymentsStatus = newPaymentsStatus;
        }

        public Guid OrderId { get; }
        public IEnumerable<string> PaymentsIdentifications { get; }
        public PaymentStatuses NewPaymentsStatus { get; }
    }
}
