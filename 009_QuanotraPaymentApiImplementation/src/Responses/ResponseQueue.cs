/*
 * Buffers messages for one issuer in a bounded dataflow block and drains them one at a time
 * through a ResponseProcessor, so that issuer's callbacks run in arrival order. Feed waits while
 * 30 messages are pending. Run loops until either the external token or the queue's own token is
 * cancelled. Dispose completes the block and cancels its own token, so Run exits at its next loop
 * check.
 */
namespace Quanotra.Payment.Api.Implementation.Responses
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Threading.Tasks.Dataflow;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Api.Responses.Types;

    internal sealed class ResponseQueue : IDisposable
    {
        private readonly BufferBlock<Message> MessageQueue;


        private readonly ResponseProcessor ResponseProcessor;


        private readonly CancellationToken Token;


        private CancellationTokenSource QueueTokenSource;


        public ResponseQueue(string issuer,
                             CancellationToken token,
                             Action<IUserConfig, IEventResponse> onEvent,
                             Action<IUserConfig, IErrorResponse, Exception> onError,
                             Action<IUserConfig, IWarningResponse> onWarning,
                             Action<IUserConfig, ICompletedResponse> onCompleted,
                             Action<IUserConfig, IFluxResponse> onFlux)
        {
            Issuer           = issuer;
            Token            = token;
            QueueTokenSource = new CancellationTokenSource();

            ResponseProcessor = new ResponseProcessor(onEvent, onError, onWarning, onCompleted, onFlux);

            // BoundedCapacity 30 makes SendAsync in Feed wait for room instead of growing the
            // buffer, and the external token cancels the block itself.
            MessageQueue = new BufferBlock<Message>(new DataflowBlockOptions
            {
                BoundedCapacity   = 30,
                CancellationToken = Token,
            });
        }


        public async Task Feed(Message message)
        {
            // SendAsync returns false once the block is completed or cancelled; that result is not
            // checked, so a message fed after that is not dispatched.
            await MessageQueue.SendAsync(message).ConfigureAwait(false);
        }


        public async Task Run()
        {
            while (!Token.IsCancellationRequested && !QueueTokenSource.Token.IsCancellationRequested)
            {
                // OutputAvailableAsync returns false when the block is completed and empty, or
                // cancelled, which sends control back to the loop condition.
                if (await MessageQueue.OutputAvailableAsync().ConfigureAwait(false))
                {
                    var message = await MessageQueue.ReceiveAsync().ConfigureAwait(false);

                    // Process runs inside this loop, so a slow callback holds back later messages
                    // of the same issuer.
                    ResponseProcessor.Process(message);
                }
            }
        }


        public void Dispose()
        {
            MessageQueue.Complete();
            QueueTokenSource.Cancel();
        }


        public string Issuer { get; }
    }
}
