/*
 * Tracks issuers in a shared concurrent dictionary keyed by identification, storing each one's
 * last signal time and data path. Callers report activity through SignalIssuer, which refreshes
 * the entry and says whether its data path changed. Run drives two polling loops at once until the
 * token is cancelled. One evicts the least recently signalled issuer while more than 50 are
 * tracked. The other evicts entries idle for ten minutes or more, and each eviction awaits the
 * supplied callback before the entry is removed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Shell.Backend
{
    public class IssuerInfo
    {
        public IssuerInfo(string identification, DateTime lastCommandTime, string dataPath)
        {
            Identification = identification;
            LastCommandTime = lastCommandTime;
            DataPath = dataPath;
        }

        public string Identification { get; }
        public string DataPath { get; }
        public DateTime LastCommandTime { get; set; }
    }

    public class IssuerLifetimeManager : IDisposable
    {
        readonly int MaxIssuers = 50;
        readonly TimeSpan MaxLifetime = new TimeSpan(0, 10, 0);
        readonly ConcurrentDictionary<string, IssuerInfo> Issuers;
        readonly Func<string, Task> OnDisposeIssuer; 

        public IssuerLifetimeManager(Func<string, Task> onDisposeIssuer)
        {
            OnDisposeIssuer = onDisposeIssuer;
            Issuers = new ConcurrentDictionary<string, IssuerInfo>();
        }

        public async Task Run(CancellationToken token)
        {
            await Task
                .WhenAll
                (
                    RemoveOldest(token),
                    RemoveUnused(token)
                )
                .ConfigureAwait(false);
        }

        public bool SignalIssuer(string issuer, string dataPath)
        {
            var requireRestart = false;
            if (issuer == null) return false;
            // A restart is reported only when both the stored and the new path are non-null and
            // differ: stored "a" with new "b" gives true, while a stored null gives false.
            if (dataPath != null && Issuers.ContainsKey(issuer))
            {
                var oldDataPath = Issuers[issuer].DataPath;
                if (oldDataPath != null && dataPath != oldDataPath)
                {
                    requireRestart = true;
                }
            }

            var issuerInfo = new IssuerInfo(issuer, System.DateTime.Now, dataPath);
            // The entry is replaced whole, so signalling with a null path clears the stored one.
            Issuers.AddOrUpdate(issuer, issuerInfo, (k, c) => issuerInfo);

            return requireRestart;
        }

        public void Dispose()
        {
            Issuers.Clear();
        }

        public async Task RemoveOldest(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // At most one issuer is evicted per 500 ms pass, so 53 entries need three passes
                // to get back to 50.
                if (Issuers.Count > MaxIssuers)
                {
                    var removable = GetOldestIssuer();
                    if (removable != null) await RemoveIssuer(removable);
                }

                await Task.Delay(500);
            }
        }

        string GetOldestIssuer()
        {
            if (Issuers.Count == 0) return null;
            return Issuers.OrderBy(elem => elem.Value.LastCommandTime).ElementAt(0).Value.Identification;
        }

        public async Task RemoveUnused(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var issuerKeys = Issuers.Keys;
                foreach (var issuerKey in issuerKeys)
                {
                    IssuerInfo currentIssuer;
                    // The key may have been removed since the key snapshot was taken, and such
                    // keys are skipped.
                    if (!Issuers.TryGetValue(issuerKey, out currentIssuer)) continue;
                    // An issuer idle for exactly ten minutes counts as expired, because the
                    // comparison uses >= 0.
                    if (System.DateTime.Now.Subtract(currentIssuer.LastCommandTime).CompareTo(MaxLifetime) >= 0) await RemoveIssuer(issuerKey);
                }

                await Task.Delay(10000);
            }
        }

        async Task RemoveIssuer(string issuer)
        {
            // The entry stays in the dictionary until the callback completes, and if the callback
            // throws, it is not removed.
            await OnDisposeIssuer(issuer).ConfigureAwait(false);
            Issuers.TryRemove(issuer, out _);
        }
    }
}
