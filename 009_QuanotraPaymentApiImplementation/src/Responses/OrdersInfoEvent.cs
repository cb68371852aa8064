/*
 * Event of type OrdersInfo that carries a sequence of order information. Its identification and
 * type come from the Event base class.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class OrdersInfoEvent : Event
    {
        public OrdersInfoEvent(IEnumerable<IOrderInfo> orders) : base(EventTypes.OrdersInfo)
        {
            this.Orders = orders;
        }

        public IEnumerable<IOrderInfo> Orders { get; }
    }
}
