/*
 * Keeps one Issuer per issuer identification, creating it on the first command for it and removing
 * it when idle or over the limit. Start runs the cleanup loop, SendCommand routes each command to
 * its issuer, and GetIssuers reports newly added issuers.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Issuers.Extensions;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Api.Implementation.Issuers
{
  internal class IssuersCollection : ObservableCollection<Issuer>, IDisposable
  {
    public async Task Start(CancellationToken ct)
    {
      // The returned task finishes only after ct is cancelled or the cleanup loop fails.
      await DisposeIssuers(ct);
    }

    public async Task SendCommand(ICommand command)
    {
      // Failures are written to console and trace, then passed on to the caller.
      try
      {
        await GetOrAdd(command.UserConfig).Feed(command).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
        System.Diagnostics.Trace.WriteLine(ex.Message);
        throw;
      }
    }

    public IObservable<Issuer> GetIssuers()
    {
      return
         Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
            h => this.CollectionChanged += h,
            h => this.CollectionChanged -= h)
            .Where(change => change.EventArgs.Action == NotifyCollectionChangedAction.Add || change.EventArgs.Action == NotifyCollectionChangedAction.Reset)
            .TakeWhile(change => change.EventArgs.Action == NotifyCollectionChangedAction.Add)
            .SelectMany(change => change.EventArgs.NewItems.OfType<Issuer>().ToObservable());
    }

    public void Dispose()
    {
      // Each issuer is completed first so its command stream ends with the end signal before the
      // collection is emptied.
      this.Items.Select(item => item.Identification).ToList().ForEach(RemoveIssuer);
      this.ClearItems();
    }

    private Issuer GetOrAdd(IUserConfig config)
    {
      var issuer = this.Get(config.Issuer);

      if (issuer == null)
      {
        issuer = new Issuer(config.Issuer, config.DataPath);
        this.Add(issuer);
      }
      return issuer;
    }

    private Issuer Get(string issuer)
    {
      // Returns null for an unknown identification, which makes GetOrAdd create a new issuer.
      return this.Items.Where(element => element.Identification == issuer).SingleOrDefault();
    }

    private void RemoveIssuer(string issuer)
    {
      Console.WriteLine("Info: Disposing issuer {0}", issuer);

      var issuerToRemove = this.Get(issuer);
      // Complete lets the issuer drain its queued commands and then end its stream.
      issuerToRemove.Complete();

      this.Remove(issuerToRemove);
    }

    private async Task DisposeIssuers(CancellationToken ct)
    {
      try
      {
        while (!ct.IsCancellationRequested)
        {
          this.Items.GetToBeDisposed().ToList().ForEach(RemoveIssuer);
          // Task.Delay gets no token, so cancellation is noticed up to a second later.
          await Task.Delay(1000);
        }
      }
      catch (Exception e)
      {
        // The catch is outside the loop, so any exception stops cleanup permanently after logging.
        Console.WriteLine("Error disposing issuers: {0}", e.Message);
      }
    }
  }
}
