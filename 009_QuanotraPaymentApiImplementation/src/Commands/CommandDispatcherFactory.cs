/*
 * Builds a CommandDispatcher whose responses reach the five supplied callbacks through a new
 * ResponseDispatcher, with one token shared by both.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base.Config;
using System;
using System.Threading;


namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class CommandDispatcherFactory: ICommandDispatcherFactory
    {
        public ICommandDispatcher CreateCommandDispatcher(CancellationToken token, Action<IUserConfig, IEventResponse> onEvent, Action<IUserConfig, IErrorResponse, Exception> onError, Action<IUserConfig, IWarningResponse> onWarning, Action<IUserConfig, ICompletedResponse> onCompleted, Action<IUserConfig, IFluxResponse> onFlux)
        {
            // Each call creates its own ResponseDispatcher, so dispatchers from separate calls
            // share no consumers or fluxes.
            var dispatcher = new ResponseDispatcher(token, onEvent, onError, onWarning, onCompleted, onFlux);
            return new CommandDispatcher(dispatcher, token);
        }
    }
}
