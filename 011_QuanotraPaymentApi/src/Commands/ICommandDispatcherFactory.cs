/*
 * Builds a command dispatcher tied to a cancellation token and five callbacks, each given the user
 * config plus an event, error with exception, warning, completed or flux response.
 */
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base.Config;

using System;
using System.Threading;

namespace Quanotra.Payment.Api.Commands
{
	public interface ICommandDispatcherFactory
	{
		ICommandDispatcher CreateCommandDispatcher(CancellationToken token, Action<IUserConfig, IEventResponse> onEvent, Action<IUserConfig, IErrorResponse, Exception> onError, Action<IUserConfig, IWarningResponse> onWarning, Action<IUserConfig, ICompletedResponse> onCompleted, Action<IUserConfig, IFluxResponse> onFlux);
	}
}
