/*
 * Queues commands for a single issuer and executes them one at a time. Feed logs and drops
 * commands from any other issuer, and posts the rest to a bounded buffer. Run drains that buffer
 * in a loop, and Process finds a runner class for each command by its type name. Failures inside a
 * runner are logged and reported through the shared ResponseDispatcher. Failures to build the
 * runner are only logged. Run must be running for queued commands to execute, and Dispose stops
 * the loop.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Exceptions;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;


namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class CommandConsumer : IDisposable
    {
        public CommandConsumer(string issuer, ResponseDispatcher responseDispatcher, FluxesManager fluxManager, CancellationToken token)
        {
            ResponseDispatcher = responseDispatcher;
            FluxManager = fluxManager;
            Issuer = issuer;
            Token = token;
            QueueTokenSource = new CancellationTokenSource();
            // With a capacity of 30, SendAsync in Feed waits once 30 commands are buffered, so
            // producers slow to the pace of Run. Cancelling Token also cancels the block itself.
            CommandQueue = new BufferBlock<ICommand>(new DataflowBlockOptions() { BoundedCapacity = 30, CancellationToken = Token });
        }

        public async Task Feed(ICommand command)
        {
            // A command with a mismatched issuer is dropped after logging, so the caller gets no
            // response for it.
            if (command.UserConfig.Issuer != Issuer)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, string.Format("Api::CommandProcessor - Error: The command issuer does not match the supported one. Command issuer: {0}, supported issuer: {1}", command.UserConfig.Issuer, Issuer));
                return;
            }
            await CommandQueue.SendAsync(command).ConfigureAwait(false);
        }

        public async Task Run()
        {
            // The loop ends when either the caller's Token or the token cancelled by Dispose is
            // cancelled. Both are checked only between commands.
            while (!Token.IsCancellationRequested && !QueueTokenSource.Token.IsCancellationRequested)
            {
                // OutputAvailableAsync returns false once the block is completed and empty, so the
                // loop goes back to re-check the tokens instead of waiting in ReceiveAsync.
                if (await CommandQueue.OutputAvailableAsync().ConfigureAwait(false))
                {
                    var command = await CommandQueue.ReceiveAsync().ConfigureAwait(false);
                    // Awaiting here keeps this issuer's commands strictly sequential.
                    await Process(command).ConfigureAwait(false);
                }
            }
        }

        public void Dispose()
        {
            // Complete stops the block accepting new commands, and cancelling the source then ends
            // the Run loop at its next check.
            CommandQueue.Complete();
            QueueTokenSource.Cancel();
        }

        private async Task Process(ICommand command)
        {
            try
            {
                // The runner class is found by name: a command Type of X resolves to
                // XCommandRunner in CommandRunner's namespace and receives a new CommandContext.
                // If no such type exists, Type.GetType returns null, the creation throws, and the
                // outer catch logs the type as unsupported.
                var runner = (CommandRunner)Activator.CreateInstance(Type.GetType(string.Format("{0}.{1}CommandRunner", typeof(CommandRunner).Namespace, command.Type.ToString())), new CommandContext(ResponseDispatcher, FluxManager));
                // Check runs before the runner, so a validation failure is logged and reported in
                // the same way as an execution failure.
                try
                {
                    (command as Command).Check();
                    await runner.Run(command, Token).ConfigureAwait(false);
                }
                catch (Exception ex)
                {

                    InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Api::CommandProcessor - An exception has been thrown during the execution of the previous command");
                    InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, ex);
                    await DispatchFailureResponse(command, ex).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, string.Format("Api::CommandProcessor - Error: The command type {0} is not supported", command.Type));
            }
        }

        private async Task DispatchFailureResponse(ICommand command, Exception ex)
        {
            var message = ex.GetFullMessage();

            // Every failure is sent with ErrorCodes.Unknown, as a CommandExecutionException
            // carrying the GetFullMessage text and the original exception.
            await ResponseDispatcher.DispatchError(command.Identification, command.UserConfig, ErrorCodes.Unknown, new CommandExecutionException(message, ex)).ConfigureAwait(false);
        }

        /// <summary>
        /// Only Dispose cancels this source. It stops Run without cancelling the caller's Token.
        /// </summary>
        private CancellationTokenSource QueueTokenSource;
        private readonly ResponseDispatcher ResponseDispatcher;
        private readonly CancellationToken Token;
        private readonly BufferBlock<ICommand> CommandQueue;
        private readonly FluxesManager FluxManager;

        private string Issuer { get; }

    }
}
