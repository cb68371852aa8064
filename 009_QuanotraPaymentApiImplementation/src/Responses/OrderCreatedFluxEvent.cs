/*
 * Event announcing a newly created order, carrying its IOrderInfo as given rather than only an id;
 * sent on the Boarding flux as OrderCreated.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class OrderCreatedFluxEvent : FluxEvent, IOrderCreatedFluxEvent
    {
        public OrderCreatedFluxEvent(IOrderInfo orderInfo) : base(FluxTypes.Boarding, FluxEventTypes.OrderCreated)
        {
            this.OrderInfo = orderInfo;
        }

        public IOrderInfo OrderInfo { get; }
    }
}
