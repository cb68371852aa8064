/*
 * Turns command outcomes into response objects and passes them on to a ResponseQueueManager. Each
 * Dispatch method builds one response carrying the command id and wraps it, with the caller's user
 * config, in a Message. It then awaits Feed without resuming on the captured context. The
 * cancellation token and the five callbacks go unchanged to the manager built in the constructor,
 * and this class never invokes them itself. Both Dispose overloads forward to that manager.
 */
using Quanotra.Payment.Api.Implementation.Responses.Types;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base.Config;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class ResponseDispatcher : IDisposable
    {
        /// <summary>
        /// Created in the constructor and released only through this dispatcher's Dispose
        /// overloads.
        /// </summary>
        private readonly ResponseQueueManager ResponseQueueManager;

        public ResponseDispatcher(CancellationToken token,
                                  Action<IUserConfig, IEventResponse> onEvent,
                                  Action<IUserConfig, IErrorResponse, Exception> onError,
                                  Action<IUserConfig, IWarningResponse> onWarning,
                                  Action<IUserConfig, ICompletedResponse> onCompleted,
                                  Action<IUserConfig, IFluxResponse> onFlux)
        {
            this.ResponseQueueManager = new ResponseQueueManager(token,
                                                                 onEvent,
                                                                 onError,
                                                                 onWarning,
                                                                 onCompleted,
                                                                 onFlux);
        }

        public async Task DispatchEvent(Guid commandId, IEvent evt, IUserConfig config)
            => await ResponseQueueManager.Feed(
                new Message(config, new EventResponse(commandId, evt)))
                                         .ConfigureAwait(false);

        /// <summary>
        /// ex must be non-null because its Message text is copied into the ErrorResponse; the
        /// exception object itself is also handed to the Message alongside the response.
        /// </summary>
        public async Task DispatchError(Guid commandId, IUserConfig config, ErrorCodes code, Exception ex)
            => await ResponseQueueManager.Feed(
                new Message(config, new ErrorResponse(commandId, code, ex.Message), ex))
                                         .ConfigureAwait(false);

        public async Task DispatchWarning(Guid commandId, IUserConfig config, WarningCodes code, string message)
            => await ResponseQueueManager.Feed(
                new Message(config, new WarningResponse(commandId, code, message)))
                                         .ConfigureAwait(false);

        public async Task DispatchCompleted(Guid commandId, IUserConfig config)
            => await ResponseQueueManager.Feed(
                new Message(config, new CompletedResponse(commandId)))
                                         .ConfigureAwait(false);

        /// <summary>
        /// From this namespace, Types resolves to
        /// Quanotra.Payment.Api.Implementation.Responses.Types, so this picks the FluxResponse
        /// declared there.
        /// </summary>
        public async Task DispatchFlux(Guid commandId, IFlux flux, IUserConfig config)
            => await ResponseQueueManager.Feed(
                new Message(config, new Types.FluxResponse(commandId, flux)))
                                         .ConfigureAwait(false);

        public void Dispose()
        {
            ResponseQueueManager.Dispose();
        }

        /// <summary>
        /// Passes issuer straight to the queue manager's matching Dispose overload, which decides
        /// what the value is used for.
        /// </summary>
        public void Dispose(string issuer)
        {
            ResponseQueueManager.Dispose(issuer);
        }
    }
}
