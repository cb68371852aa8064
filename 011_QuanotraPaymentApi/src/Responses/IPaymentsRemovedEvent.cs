/*
 * Event contract listing the string identifications of the payments that were removed.
 */
using System;

using System.Collections.Generic;

namespace Quanotra.Payment.Api.Responses
{
    public interface IPaymentsRemovedEvent : IEvent
    {
        System.Collections.Generic.IEnumerable<System.String> PaymentsIdentifications { get; }
    }
}
