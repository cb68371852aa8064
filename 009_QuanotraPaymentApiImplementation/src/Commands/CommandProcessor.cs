/*
 * Runs API commands and exposes each one's responses as an observable. FromRunner checks the
 * command, finds its runner class by naming convention and lets the runner push responses to the
 * observer while it runs. It finishes with a completed response, or after any exception with
 * cancelled changes and an error response. Process returns that stream unchanged unless the
 * command has a flux type. In that case AccumulateRespone folds the events and warnings into one
 * flux event, which FluxesManager expands into further responses after the runner ends.
 */
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Storage.Log;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Responsible for receiving the commands from the front-end via Api and spawing its adequate command runner
    /// </summary>
    internal class CommandProcessor
    {
        private readonly ILogger Logger;

        public CommandProcessor()
        {
            // Resolved once per processor and shared by every command it processes.
            this.Logger = InterfaceProvider.Provide<ILogger>();
        }

        /// <summary>
        /// Processes the next command and returns an IObservable object holding its various responses
        /// </summary>
        public IObservable<IApiResponse> Process(IEngineProvider engineProvider, FluxesManager fluxesManager, Quanotra.Payment.Api.Commands.ICommand command)
        {
            // The async Create overload cancels ct when the subscriber disposes, which also ends
            // the inner subscription made below.
            return Observable.Create<IApiResponse>(async (observer, ct) =>
            {
                var fromRunner = this.FromRunner(engineProvider, fluxesManager, command);

                // Commands whose Flux is None get the runner's responses unchanged.
                if ((command as Command).Flux != Api.Responses.FluxTypes.None)
                {
                    // Add flux event at the end of the runner
                    var accumulator = new Tuple<IApiResponse, Api.Responses.IFluxEvent>(null, new Api.Implementation.Responses.FluxEvent((command as Command).Flux, command, new System.Collections.Generic.List<Api.Responses.IEvent>(), new System.Collections.Generic.List<Api.Responses.Types.IWarningResponse>()));
                    // A null sentinel is appended after the runner's last response so Scan gets
                    // one extra step at the end. Scan emits one tuple per input, holding the
                    // response to forward and the flux event gathered so far, and the final Concat
                    // keeps that order.
                    fromRunner = fromRunner.Concat(Observable.Return(default(IApiResponse)))
                                  .Scan(accumulator, (acc, response) => this.AccumulateRespone(acc, response))
                                  .Select(tuple =>
                                    {
                                        // Only the sentinel gives a null Item1, so this branch
                                        // runs once, last. Example: runner output Event E, Warning
                                        // W, Completed is forwarded as E, W, Completed, followed
                                        // by the flux events built from events {E} and warnings
                                        // {W}.
                                        if (tuple.Item1 == null)
                                        {
                                            // An earlier error response set Item2 to null, so a
                                            // failed command adds no flux events.
                                            if (tuple.Item2 == null)
                                            {
                                                return Observable.Empty<IApiResponse>();
                                            }

                                            return fluxesManager.GenerateFluxEvents(tuple.Item2).ToObservable();
                                        }

                                        // Wrapped in a one-element observable so every branch has
                                        // the same type for Concat.
                                        return new System.Collections.Generic.List<IApiResponse>() { tuple.Item1 }.ToObservable<IApiResponse>();
                                    })
                                  .Concat();
                }

                fromRunner.Subscribe(observer, ct);
                return await Task.FromResult(System.Reactive.Disposables.Disposable.Empty);
            });
        }

        private IObservable<IApiResponse> FromRunner(IEngineProvider engineProvider, FluxesManager fluxesManager, Quanotra.Payment.Api.Commands.ICommand command)
        {
            // Cold: every subscription runs the command again from Check onward.
            return Observable.Create<IApiResponse>(async (observer, ct) =>
            {
                try
                {
                    (command as Command).Check();
                    // Logged after Check, so an invalid command gets no start marker, only the
                    // exception log.
                    this.LogBegin(command.UserConfig, command.Type.ToString(), command.Identification);

                    await this.StartRunner(command, engineProvider, fluxesManager, observer, ct).ConfigureAwait(false);

                    this.LogEnd(command.UserConfig, command.Type.ToString(), command.Identification);
                    // A successful run ends with one completed response and then OnCompleted.
                    observer.OnNext(Api.Implementation.Responses.ResponseConstructor.GenerateCompleted(command.UserConfig, command.Identification));
                    observer.OnCompleted();
                }
                catch (Exception exception)
                {
                    // Reached by any failure: Check, the password check, an unsupported type or
                    // the runner itself. The commit engine is asked to cancel changes for this
                    // user config.
                    try
                    {
                        this.Logger.WriteLine(command.UserConfig, "Api::CommandProcessor - An exception has been thrown during the execution of the previous command");
                        this.Logger.WriteLine(command.UserConfig, exception);
                        engineProvider.Get<ICommitEngine>().CancelChanges(command.UserConfig);
                    }
                    catch (Exception cleanupException)
                    {
                        // A failure while logging or cancelling is only traced and printed, so the
                        // error response below is still sent.
                        String message = string.Format("A problem occurred managing the command error:\n{0}", cleanupException.Message);
                        System.Diagnostics.Trace.WriteLine(message);
                        Console.WriteLine(message);
                    }

                    // Failures reach subscribers as an error response through OnNext, not through
                    // OnError.
                    observer.OnNext(Api.Implementation.Responses.ResponseConstructor.GenerateError(command, exception));
                    observer.OnCompleted();
                }
            });
        }

        private async Task StartRunner(Quanotra.Payment.Api.Commands.ICommand command, IEngineProvider engineProvider, FluxesManager fluxesManager, IObserver<IApiResponse> observer, CancellationToken ct)
        {
            // Any exception from the type lookup or SetContext becomes an ArgumentException saying
            // the command type is unsupported.
            ICommandRunner<Quanotra.Payment.Api.Commands.ICommand> runner = null;

            // Outside the try, so a password failure reaches FromRunner as itself rather than as
            // the unsupported-type error.
            engineProvider.Get<ICommitEngine>().CheckPassword(command.UserConfig);

            // The class name joins the ICommandRunner namespace, the enum name and the suffix
            // CommandRunner, e.g. ImportPayments resolves to ImportPaymentsCommandRunner.
            // Type.GetType with no assembly name searches only the calling assembly and mscorlib,
            // and a miss returns null, which makes CreateInstance throw.
            try
            {
                // Instantiate the right runner based on the command type
                runner = (ICommandRunner<Quanotra.Payment.Api.Commands.ICommand>)Activator.CreateInstance(Type.GetType(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                                                                                    "{0}.{1}CommandRunner",
                                                                                                                                    typeof(ICommandRunner<Quanotra.Payment.Api.Commands.ICommand>).Namespace,
                                                                                                                                    command.Type.ToString())));

                runner.SetContext(command, engineProvider, fluxesManager, observer, ct);
            }
            catch (Exception)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The command type {0} is not supported", command.Type));
            }

            // Also outside the try, so exceptions from the runner keep their own type.
            await runner.Run().ConfigureAwait(false);
        }

        /// <summary>
        /// Accumulates all the incoming responses into a tuple which only responses are FluxEvent responses
        /// </summary>
        /// <param name="accumulator">The first element of the tuple is always the last element sent by the runner, the second is always the result of the function</param>
        /// <param name="currResponse">Current response</param>
        private Tuple<IApiResponse, Api.Responses.IFluxEvent> AccumulateRespone(Tuple<IApiResponse, Api.Responses.IFluxEvent> accumulator, IApiResponse currResponse)
        {
            // Last element, currResponse is null as it comes from .Return(default(IApiResponse))
            if (currResponse == null)
            {
                // Keeping the null as Item1 is what lets the Select in Process recognise the end.
                return new Tuple<IApiResponse, Api.Responses.IFluxEvent>(currResponse, accumulator.Item2);
            }

            if (currResponse.Response is Api.Responses.Types.IEventResponse) // Response is an event
            {
                // A new list and FluxEvent are built at each step, so the previous accumulator's
                // collections are left untouched.
                var newEvents = accumulator.Item2.Events.ToList();
                newEvents.Add((currResponse.Response as Api.Responses.Types.IEventResponse).Event);
                return new Tuple<IApiResponse, Api.Responses.IFluxEvent>(currResponse, new Api.Implementation.Responses.FluxEvent(accumulator.Item2.Type, accumulator.Item2.Command, newEvents, accumulator.Item2.Warnings));
            }
            else if (currResponse.Response is Api.Responses.Types.IWarningResponse) // Response is a warning
            {
                var newWarnings = accumulator.Item2.Warnings.ToList();
                newWarnings.Add(currResponse.Response as Api.Responses.Types.IWarningResponse);
                return new Tuple<IApiResponse, Api.Responses.IFluxEvent>(currResponse, new Api.Implementation.Responses.FluxEvent(accumulator.Item2.Type, accumulator.Item2.Command, accumulator.Item2.Events, newWarnings));
            }
            else if (currResponse.Response is Api.Responses.Types.ICompletedResponse) // Response is a complete statement
            {
                // A completed response is forwarded but adds nothing to the flux event.
                return new Tuple<IApiResponse, Api.Responses.IFluxEvent>(currResponse, accumulator.Item2);
            }
            else if (currResponse.Response is Api.Responses.Types.IErrorResponse) // Response is an error
            {
                // Dropping the flux event here makes the end step emit nothing.
                return new Tuple<IApiResponse, Api.Responses.IFluxEvent>(currResponse, null);
            }

            // Throwing inside Scan ends the stream with OnError.
            throw new ArgumentException("Unknown response type");
        }
        #region Private logging methods

        private void LogBegin(Base.Config.IUserConfig config, String commandName, Guid commandId)
        {
            this.Logger.WriteLine(config, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Api::CommandProcessor - [====== START OF {0} COMMAND ({1}) ======]", commandName, commandId));
        }

        private void LogEnd(Base.Config.IUserConfig config, String commandName, Guid commandId)
        {
            this.Logger.WriteLine(config, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Api::CommandProcessor - [------ END OF {0} COMMAND ({1}) ------]", commandName, commandId));
            this.Logger.WriteLine(config);
            this.Logger.WriteLine(config);
            this.Logger.WriteLine(config);
        }

        #endregion
    }
}
