/*
 * Routes each message to one of five user callbacks by its response type, and turns an exception
 * thrown by a callback into an ApiSdk error response for the error callback. Process reads
 * Content.Type, casts Content to the matching concrete response class and hands it, with the
 * config, to a dispatch method. Each dispatch method wraps its callback in try/catch. Failures
 * from the warning, completed and flux callbacks keep the config, while a failure from the event
 * callback is reported with a null config. The error path calls itself at most once, since the
 * nested call has a null config and drops any further failure.
 */
namespace Quanotra.Payment.Api.Implementation.Responses
{
    using System;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Api.Responses.Types;
    using Quanotra.Payment.Api.Responses.Codes;

    internal sealed class ResponseProcessor
    {
        private readonly Action<IUserConfig, IEventResponse> OnEvent;


        private readonly Action<IUserConfig, IErrorResponse, Exception> OnError;


        private readonly Action<IUserConfig, IWarningResponse> OnWarning;


        private readonly Action<IUserConfig, ICompletedResponse> OnCompleted;


        private readonly Action<IUserConfig, IFluxResponse> OnFlux;

        public ResponseProcessor(Action<IUserConfig, IEventResponse> onEvent,
                                 Action<IUserConfig, IErrorResponse, Exception> onError,
                                 Action<IUserConfig, IWarningResponse> onWarning,
                                 Action<IUserConfig, ICompletedResponse> onCompleted,
                                 Action<IUserConfig, IFluxResponse> onFlux)
        {
            OnEvent     = onEvent;
            OnError     = onError;
            OnWarning   = onWarning;
            OnCompleted = onCompleted;
            OnFlux      = onFlux;
        }


        public void Process(Message message)
        {
            // Content must be non-null; a type matching no case is skipped without any callback.
            var type = message.Content.Type;

            switch (type)
            {
                case ResponseTypes.Completed:

                    // The as cast gives null when Content is not the concrete class for its Type,
                    // and the callback then receives null.
                    ApplyDispatchCompleted(message.Config, message.Content as Implementation.Responses.Types.CompletedResponse);
                    break;


                case ResponseTypes.Error:

                    // Only this branch forwards the message's exception; the other callbacks never
                    // see it.
                    ApplyDispatchError(message.Config, message.Content as Implementation.Responses.Types.ErrorResponse, message.Exception);
                    break;


                case ResponseTypes.Warning:

                    ApplyDispatchWarning(message.Config, message.Content as Implementation.Responses.Types.WarningResponse);
                    break;


                case ResponseTypes.Event:

                    ApplyDispatchEvent(message.Config, message.Content as Implementation.Responses.Types.EventResponse);
                    break;


                case ResponseTypes.Flux:

                    ApplyDispatchFlux(message.Config, message.Content as Implementation.Responses.Types.FluxResponse);
                    break;


                    // default: nothing, user might not implement some events
            }
        }


        private void ApplyDispatchEvent(IUserConfig config, IEventResponse response)
        {
            try
            {
                OnEvent(config, response);
            }
            catch (Exception e)
            {
                // Passing a null config means that if the error callback also throws here, that
                // failure is dropped rather than reported again.
                ApplyDispatchError(null, new Implementation.Responses.Types.ErrorResponse(Guid.Empty, ErrorCodes.ApiSdk, e.Message), e);
            }
        }


        private void ApplyDispatchError(IUserConfig config, IErrorResponse response, Exception exception)
        {
            try
            {
                OnError(config, response, exception);
            }
            catch (Exception e)
            {
                // This check ends the recursion: the retry below passes a null config, so a second
                // failure of OnError stops there.
                if (config != null)
                {
                    var error = new Implementation.Responses.Types.ErrorResponse(Guid.Empty, ErrorCodes.ApiSdk, e.Message);

                    // The nested call reports the error callback's own failure, with e as both
                    // message and exception.
                    ApplyDispatchError(null, error, e);
                }
            }
        }


        private void ApplyDispatchWarning(IUserConfig config, IWarningResponse response)
        {
            try
            {
                OnWarning(config, response);
            }
            catch (Exception e)
            {
                var error = new Implementation.Responses.Types.ErrorResponse(Guid.Empty, ErrorCodes.ApiSdk, e.Message);

                // The config is kept, so a throwing error callback gets one more call with a null
                // config before the failure is dropped.
                ApplyDispatchError(config, error, e);
            }
        }


        private void ApplyDispatchCompleted(IUserConfig config, ICompletedResponse response)
        {
            try
            {
                OnCompleted(config, response);
            }
            catch (Exception e)
            {
                var error = new Implementation.Responses.Types.ErrorResponse(Guid.Empty, ErrorCodes.ApiSdk, e.Message);

                // Same handling as for warnings: the original config is kept for the error report.
                ApplyDispatchError(config, error, e);
            }
        }


        private void ApplyDispatchFlux(IUserConfig config, IFluxResponse response)
        {
            try
            {
                OnFlux(config, response);
            }
            catch (Exception e)
            {
                var error = new Implementation.Responses.Types.ErrorResponse(Guid.Empty, ErrorCodes.ApiSdk, e.Message);

                // Same handling as for warnings: the original config is kept for the error report.
                ApplyDispatchError(config, error, e);
            }
        }
    }
}
