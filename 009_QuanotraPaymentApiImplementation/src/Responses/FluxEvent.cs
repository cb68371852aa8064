/*
 * Immutable flux event that bundles the flux type, the command that caused it, and the events and
 * warnings it produced. FluxesManager reads Command to decide which subscribers to skip.
 * Subclasses may pass null for the last three values.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Types;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal class FluxEvent : IFluxEvent
    {
        public FluxEvent(FluxTypes type, ICommand command, IEnumerable<IEvent> events, IEnumerable<IWarningResponse> warnings)
        {
            this.Type     = type;
            this.Command  = command;
            this.Events = events;
            this.Warnings = warnings;
        }

        public FluxTypes Type { get; }

        public ICommand Command { get; }

        public IEnumerable<IEvent> Events { get; }

        public IEnumerable<IWarningResponse> Warnings { get; }
    }
}
