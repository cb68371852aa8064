/*
 * Base class for response events. Each instance gets a freshly generated GUID as its
 * identification and keeps the event type passed in by its subclass.
 */
using System;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Codes;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class Event : IEvent
    {
        public Event(EventTypes type)
        {
            this.Identification = Guid.NewGuid();
            this.Type           = type;
        }

        public Guid Identification { get; }

        public EventTypes Type { get; }
    }
}
