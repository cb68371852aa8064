/*
 * Event of type OperationValidElements that carries a sequence of element names given as strings,
 * stored as passed in.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class OperationValidElementsEvent : Event
    {
        public OperationValidElementsEvent(IEnumerable<String> elements) : base(EventTypes.OperationValidElements)
        {
            this.Elements = elements;
        }

        public IEnumerable<string> Elements { get; }
    }
}
