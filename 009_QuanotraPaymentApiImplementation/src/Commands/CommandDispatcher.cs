/*
 * Routes commands to one CommandConsumer per issuer, creating and starting that consumer on the
 * issuer's first command. All consumers share the ResponseDispatcher, FluxesManager and
 * cancellation token given at construction. Disposal can target one issuer or everything. It tears
 * down the response dispatcher, consumers, fluxes and the provided logger and store, in that
 * order.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Exceptions;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Storage.Store;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;


namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class CommandDispatcher : ICommandDispatcher, IDisposable
    {
        public async Task Dispatch(ICommand command)
        {
            // A missing command, user configuration or issuer is the only error thrown back to the
            // caller; later failures are logged instead.
            if (command == null || command.UserConfig == null || string.IsNullOrEmpty(command.UserConfig.Issuer))
            {
                throw new CommandExecutionException("The command or the user configuration has not been set correctly", null);
            }

            try
            {
                // Feed waits only for queue space, so the command may not have run yet when
                // Dispatch returns.
                await Get(command.UserConfig).Feed(command).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, ex);
            }
        }

        public async Task NotifyFluxDisposing(string issuer)
        {
            await FluxesManager.NotifyDisposing(issuer).ConfigureAwait(false);
        }

        public async Task NotifyFluxesDisposing()
        {
            await FluxesManager.NotifyDisposing().ConfigureAwait(false);
        }

        /// <summary>
        /// Releases one issuer's resources. A later Dispatch for the same issuer makes a fresh
        /// consumer through Get.
        /// </summary>
        public void Dispose(string issuer)
        {
            ResponseDispatcher.Dispose(issuer);
            CommandConsumer consumer = null;
            // TryRemove leaves consumer null when the issuer has no entry, so the null check
            // covers issuers that never dispatched.
            Consumers.TryRemove(issuer, out consumer);
            if (consumer != null)
            {
                consumer.Dispose();
            }
            FluxesManager.Dispose(issuer);
            InterfaceProvider.Provide<ILogger>().Dispose(issuer);
            InterfaceProvider.Provide<IStore>().Dispose(issuer);
        }

        public void Dispose()
        {
            ResponseDispatcher.Dispose();
            foreach (CommandConsumer consumer in Consumers.Values)
            {
                consumer.Dispose();
            }
            // Clear runs after each consumer is disposed, so every Run loop has been told to stop
            // before the entries are dropped.
            Consumers.Clear();
            FluxesManager.Dispose();
            InterfaceProvider.Provide<ILogger>().Dispose();
            InterfaceProvider.Provide<IStore>().Dispose();
        }

        public CommandDispatcher(ResponseDispatcher responseDispatcher, CancellationToken token)
        {
            ResponseDispatcher = responseDispatcher;
            Token = token;
            FluxesManager = new FluxesManager(responseDispatcher);
            Consumers = new ConcurrentDictionary<string, CommandConsumer>();
        }

        private CommandConsumer Get(IUserConfig config)
        {
            // This check avoids building a consumer in the usual case. Two first calls at the same
            // time can both pass it, and TryAdd below settles which consumer is kept.
            if (!Consumers.ContainsKey(config.Issuer))
            {
                CommandConsumer consumer = new CommandConsumer(config.Issuer, ResponseDispatcher, FluxesManager, Token);

                // An issuer's stored consumer is never replaced; a consumer that was not stored
                // is disposed.
                if (Consumers.TryAdd(config.Issuer, consumer))
                {
                    // Run is started and not awaited, so the consumer's loop keeps draining its
                    // queue in the background after Get returns.
                    consumer.Run();
                }
                else
                {
                    consumer.Dispose();
                }

            }

            // Reading the dictionary again means a caller that lost the TryAdd race gets the
            // stored consumer.
            return Consumers[config.Issuer];
        }

        private readonly ResponseDispatcher ResponseDispatcher;
        private readonly CancellationToken Token;
        private readonly ConcurrentDictionary<string, CommandConsumer> Consumers;
        private readonly FluxesManager FluxesManager;
    }
}
