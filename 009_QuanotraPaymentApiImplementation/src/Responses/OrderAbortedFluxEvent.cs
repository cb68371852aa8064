/*
 * Event telling subscribers that the order with the given id was aborted; sent on the Boarding
 * flux as OrderAborted.
 */
using Quanotra.Payment.Api.Responses;
using System;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class OrderAbortedFluxEvent : FluxEvent, IOrderAbortedFluxEvent
    {
        public OrderAbortedFluxEvent(Guid orderId) : base(FluxTypes.Boarding, FluxEventTypes.OrderAborted)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get; }
    }
}
