/*
 * Queues commands for one issuer and turns them into an ordered stream of API responses. Feed
 * pushes commands into a bounded buffer, GetCommands drains it as an observable and ends with a
 * SignalStreamEndCommand once the queue is completed, and GetResponses runs each command through
 * Process. Before a command's own processing, Process creates the engine provider when it is
 * missing and runs a store migration check until one succeeds. Failures become error responses.
 * The end command emits unsubscription flux events and then releases the engine and flux
 * resources.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Commands;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Storage.Log;
using Newtonsoft.Json;
using ILogger = Quanotra.Payment.Storage.Log.ILogger;

namespace Quanotra.Payment.Api.Implementation.Issuers
{
  internal sealed class Issuer
  {
    public Issuer(string identification, string dataPath)
    {
      LastCommandTime = DateTime.Now;
      this.Identification = identification;
      this.FluxManager = new FluxesManager();
      this.DataPath = dataPath;

      this.VersionChecked = false;
      this.ApiVersion = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);

      // With a capacity of 30, Feed's SendAsync waits while 30 commands are queued and not yet
      // consumed.
      var options = new DataflowBlockOptions { BoundedCapacity = 30 };

      this.CommandQueue = new BufferBlock<ICommand>(options);
    }

    public string Identification { get; }

    public DateTime LastCommandTime { get; private set; }

    public async Task Feed(ICommand command)
    {
      // LifetimeExtensions compares this time to decide idle disposal, so it is refreshed even if
      // the send then has to wait.
      LastCommandTime = DateTime.Now;

      await CommandQueue.SendAsync(command).ConfigureAwait(false);
    }

    public void Complete()
    {
      // Commands already queued still drain; after that OutputAvailableAsync returns false and the
      // command stream ends.
      CommandQueue.Complete();
    }

    public IObservable<IApiResponse> GetResponses()
    {
      // Concat subscribes to a command's responses only after the previous command's responses
      // complete, so commands are processed strictly in arrival order.
      return GetCommands().Select(this.Process).Concat();
    }


    private IObservable<IApiResponse> Process(ICommand command)
    {
      return Observable.Create<IApiResponse>((observer, ct) =>
      {
        try
        {
          if (command is SignalStreamEndCommand)
          {
            // Resources are disposed in the completion callback, after all unsubscription events
            // have been forwarded and before the observer completes.
            this.FluxManager.GenerateUnsubscriptionFluxEvents().ToObservable().Subscribe(
              observer.OnNext,
              observer.OnError,
              () =>
              {
                DisposeResources();
                observer.OnCompleted();
              });

            return Task.FromResult(Disposable.Empty);
          }

          InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, $"Api::CommandProcessor - [====== VERSION: {ApiVersion} ======]");

          // Must run before CheckStoreVersion, which reads EngineProvider.
          CheckEngine(command);

          // Concat starts command processing only after the version check completes; a migration
          // error skips processing and becomes an error response.
          CheckStoreVersion(command)
          .Concat(new CommandProcessor().Process(this.EngineProvider, this.FluxManager, command))
          .Subscribe(
          (apiResponse) => { observer.OnNext(apiResponse); },
          (ex) =>
          {
            // An error is turned into a response and followed by completion, so the outer Concat
            // moves on to the next command instead of failing.
            observer.OnNext(ResponseConstructor.GenerateError(command, ex));
            observer.OnCompleted();
          },
          () => { observer.OnCompleted(); },
          ct);
        }
        catch (Exception ex)
        {
          observer.OnNext(ResponseConstructor.GenerateError(command, ex));
          observer.OnCompleted();
        }
        return Task.FromResult(Disposable.Empty);
      });
    }

    private IObservable<ICommand> GetCommands()
    {
      return Observable.Create<ICommand>(async (observer, ct) =>
      {
        try
        {
          //  Loop until we need to stop waiting for commands
          while (!ct.IsCancellationRequested)
          {
            // hasCommand is false once Complete has been called and the queue is drained, which
            // ends the loop.
            bool hasCommand = await this.CommandQueue.OutputAvailableAsync(ct).ConfigureAwait(false);
            if (!hasCommand)
            {
              break;
            }

            ICommand command = await this.CommandQueue.ReceiveAsync(ct).ConfigureAwait(false);
            observer.OnNext(command);
          }


          // Sent after the queue is drained or cancellation is seen at the loop check; a cancelled
          // wait instead throws and ends in OnError without it.
          observer.OnNext(new SignalStreamEndCommand(Guid.Empty, InterfaceProvider.Provide<IUserConfigFactory>().Create(Languages.English, "Default", null, null, null, null, null, null)));

          observer.OnCompleted();
        }
        catch (Exception ex)
        {
          observer.OnError(ex);
        }
      });
    }

    private void DisposeResources()
    {
      this.EngineProvider.Dispose();
      this.FluxManager.Dispose();
      this.VersionChecked = false; // reset this in case this issuer is reloaded.
    }

    private IObservable<IApiResponse> CheckStoreVersion(ICommand command)
    {
      return

      Observable.Create<IApiResponse>((observer, ct) =>
      {

        // VersionChecked is set only on successful completion, so a failed migration is retried on
        // the next command.
        if (this.VersionChecked == false)
        {
          var engine = this.EngineProvider.Get<IMigrationEngine>();

          InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Api::CommandProcessor - Checking store version");

          engine.TryMigrate(command.UserConfig)
              .Subscribe(
              (value) =>
              {
                observer.OnNext(ResponseConstructor.GenerateEvent(command.UserConfig, command.Identification, new MigrationPercentageEvent(value)));
              },
              (ex) =>
              {
                try
                {
                  var logger = InterfaceProvider.Provide<ILogger>();
                  logger.WriteLine(command.UserConfig, "Api::Issuer - Error updating store version");
                  logger.WriteLine(command.UserConfig, ex);

                  // Failures inside this cleanup are only logged, so the original migration error
                  // still reaches the observer.
                  this.EngineProvider.Get<ICommitEngine>().CancelChanges(command.UserConfig);
                }
                catch (Exception e)
                {
                  var msg = $"A problem occurred managing the store updating error:\n{e.Message}";
                  Trace.WriteLine(msg);
                  Console.WriteLine(msg);
                }

                observer.OnError(ex);
              },
              () =>
              {
                this.VersionChecked = true;
                observer.OnCompleted();
              },
              ct);
        }
        else
        {
          observer.OnCompleted();
        }

        return Task.FromResult(true);
      });
    }

    private void CheckEngine(ICommand command)
    {
      if (this.EngineProvider == null)
      {
        this.EngineProvider = InterfaceProvider.Provide<IEngineProviderFactory>().Create(command.UserConfig);
      }

      // On a new data path, the engine provider and this issuer's logger are disposed and
      // recreated, and the migration check runs again for the new store.
      if ((command.UserConfig.DataPath != null) && (this.DataPath != null) && (command.UserConfig.DataPath != this.DataPath))
      {
        this.DataPath = command.UserConfig.DataPath;
        this.EngineProvider.Dispose();
        InterfaceProvider.Provide<ILogger>().Dispose(command.UserConfig.Issuer);
        this.EngineProvider = InterfaceProvider.Provide<IEngineProviderFactory>().Create(command.UserConfig);
        this.VersionChecked = false;
      }
    }

    private readonly BufferBlock<ICommand> CommandQueue;
    private readonly FluxesManager FluxManager;
    /// <summary>
    /// Null until the first command other than the end signal reaches CheckEngine.
    /// </summary>
    private IEngineProvider EngineProvider;

    private string DataPath;
    private bool VersionChecked;
    private string ApiVersion;
  }
}
