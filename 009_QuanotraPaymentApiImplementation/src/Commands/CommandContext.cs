/*
 * Holds a response dispatcher and a flux manager, set once in the constructor and exposed through
 * read-only properties; neither argument is checked for null.
 */
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class CommandContext
    {
        public CommandContext(ResponseDispatcher dispatcher, FluxesManager fluxManager)
        {
            this.Dispatcher = dispatcher;
            this.FluxManager = fluxManager;
        }

        public ResponseDispatcher Dispatcher { get; }
        public FluxesManager FluxManager { get; }
    }
}
