/*
 * Keeps one ResponseQueue per issuer, created on the first message for that issuer and started
 * right away. Each issuer's responses are dispatched in order on their own loop, while different
 * issuers proceed independently. Feed looks up the queue by message.Config.Issuer, and every queue
 * shares the manager's cancellation token and callbacks. Dispose(issuer) removes and stops one
 * queue, and a later message for that issuer creates a fresh one. Dispose() stops all queues.
 */
namespace Quanotra.Payment.Api.Implementation.Responses
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Api.Responses.Types;

    internal sealed class ResponseQueueManager : IDisposable
    {
        private readonly ConcurrentDictionary<string, ResponseQueue> ResponseQueues;


        private readonly CancellationToken Token;


        private readonly Action<IUserConfig, IEventResponse> OnEvent;


        private readonly Action<IUserConfig, IErrorResponse, Exception> OnError;


        private readonly Action<IUserConfig, IWarningResponse> OnWarning;


        private readonly Action<IUserConfig, ICompletedResponse> OnCompleted;


        private readonly Action<IUserConfig, IFluxResponse> OnFlux;

        public ResponseQueueManager(CancellationToken token,
                                    Action<IUserConfig, IEventResponse> onEvent,
                                    Action<IUserConfig, IErrorResponse, Exception> onError,
                                    Action<IUserConfig, IWarningResponse> onWarning,
                                    Action<IUserConfig, ICompletedResponse> onCompleted,
                                    Action<IUserConfig, IFluxResponse> onFlux)
        {
            Token       = token;
            OnEvent     = onEvent;
            OnCompleted = onCompleted;
            OnError     = onError;
            OnWarning   = onWarning;
            OnFlux      = onFlux;

            ResponseQueues = new ConcurrentDictionary<string, ResponseQueue>();
        }


        public async Task Feed(Message message)
        {
            // Config and its Issuer must be non-null, since ConcurrentDictionary rejects a null
            // key.
            await Get(message.Config.Issuer).Feed(message).ConfigureAwait(false);
        }


        public void Dispose(string issuer)
        {
            // When the issuer has no entry, TryRemove leaves queue null, hence the
            // null-conditional call.
            ResponseQueues.TryRemove(issuer, out var queue);
            queue?.Dispose();
        }


        public void Dispose()
        {
            foreach (var queue in ResponseQueues.Values)
            {
                queue.Dispose();
            }
            // Clearing after disposal means a later Feed builds new queues instead of reusing
            // stopped ones.
            ResponseQueues.Clear();
        }


        private ResponseQueue Get(string issuer)
        {
            if (!ResponseQueues.ContainsKey(issuer))
            {
                var queue = new ResponseQueue(issuer, Token, OnEvent, OnError, OnWarning, OnCompleted, OnFlux);

                // An existing entry keeps its place, so a running queue is never replaced and the
                // unused queue is disposed without being started.
                if (ResponseQueues.TryAdd(issuer, queue))
                {
                    // The task from Run is not awaited, so the loop keeps running in the
                    // background until the queue is disposed or the token is cancelled.
                    queue.Run().ConfigureAwait(false);
                }
                else
                {
                    queue.Dispose();
                }
            }

            // Reads whichever entry won a concurrent add, whether this call or another one added
            // it.
            return ResponseQueues[issuer];
        }
    }
}
