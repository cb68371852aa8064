/*
 * Event telling subscribers that the order with the given id was archived; sent on the Boarding
 * flux as OrderArchived.
 */
using Quanotra.Payment.Api.Responses;
using System;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class OrderArchivedFluxEvent : FluxEvent, IOrderArchivedFluxEvent
    {
        public OrderArchivedFluxEvent(Guid orderId) : base(FluxTypes.Boarding, FluxEventTypes.OrderArchived)
        {
            this.OrderId = orderId;
        }

        public Guid OrderId { get; }
    }
}
