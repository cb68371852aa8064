/*
 * Command service built on an issuers collection. The constructor starts issuer monitoring in the
 * background with a cancellation token. SendCommand checks a command and forwards it to the
 * collection, and GetResponses exposes one response stream per issuer as a stream of streams.
 * Terminate cancels the token and disposes the issuers; Dispose only releases the shared logger.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Exceptions;
using Quanotra.Payment.Api.Implementation.Issuers;
using Quanotra.Payment.Base;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Api.Implementation
{
    internal class Service : IService
    {
        public Service()
        {
            this.TokenSource = new CancellationTokenSource();

            this.Issuers = new IssuersCollection();

            // Start issuers monitoring (not awaited)
            this.Issuers.Start(this.TokenSource.Token).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task SendCommand(ICommand command)
        {
            // Rejects a null command, a null user configuration, or a null or empty issuer before
            // anything is sent. This exception reaches the caller, unlike failures during sending.
            if (String.IsNullOrEmpty(command?.UserConfig?.Issuer))
            {
                throw new CommandExecutionException("The command or the user configuration has not been set correctly", null);
            }

            // Failures while sending are logged against the command's user configuration and then
            // swallowed, so the returned task still completes normally.
            try
            {
                await this.Issuers.SendCommand(command);
            }
            catch (Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, e);
            }
        }

        public IObservable<IObservable<IApiResponse>> GetResponses()
        {
            // Each issuer emitted by the collection is mapped to its own response observable.
            return this.Issuers.GetIssuers().Select(issuer =>
                                                    {
                                                        return issuer.GetResponses(); // Get issuer responses
                                                    });
        }

        public Task Terminate()
        {
            // Cancelling the token signals the monitoring task started in the constructor.
            this.TokenSource.Cancel();

            this.Issuers.Dispose();

            // Returns a task that has already completed, because the work above runs
            // synchronously.
            return Task.FromResult(true);
        }

        public void Dispose()
        {
            InterfaceProvider.Provide<ILogger>().Dispose();
        }

        private readonly CancellationTokenSource        TokenSource;
        private readonly IssuersCollection Issuers;
    }
}
