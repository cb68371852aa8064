/*
 * Event stating which payment identifications left the order with the given id, sent on the
 * Boarding flux as OrderPaymentsRemoved; UnreleasePaymentsCommandRunner fills it with only the
 * identifications the engine reported as unreleased.
 */
using Quanotra.Payment.Api.Responses;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class OrderPaymentsRemovedFluxEvent : FluxEvent, IOrderPaymentsRemovedFluxEvent
    {
        public OrderPaymentsRemovedFluxEvent(Guid orderId, IEnumerable<string> paymentsIdentifications) : base(FluxTypes.Boarding, FluxEventTypes.OrderPaymentsRemoved)
        {
            this.OrderId = orderId;
            this.PaymentsIdentifications = paymentsIdentifications;
        }

        public Guid OrderId { get; }
        public IEnumerable<string> PaymentsIdentifications { get; }
    }
}
