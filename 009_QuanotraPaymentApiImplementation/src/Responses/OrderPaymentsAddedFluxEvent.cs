/*
 * Event stating that the listed payment identifications were added to the order with the given id.
 * It is sent on the Boarding flux as OrderPaymentsAdded, and the sequence is stored as passed.
 */
using Quanotra.Payment.Api.Responses;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class OrderPaymentsAddedFluxEvent : FluxEvent, IOrderPaymentsAddedFluxEvent
    {
        public OrderPaymentsAddedFluxEvent(Guid orderId, IEnumerable<string> paymentsIdentifications) : base(FluxTypes.Boarding, FluxEventTypes.OrderPaymentsAdded)
        {
            this.OrderId = orderId;
            this.PaymentsIdentifications = paymentsIdentifications;
        }

        public Guid OrderId { get; }
        public IEnumerable<string> PaymentsIdentifications { get; }
    }
}
