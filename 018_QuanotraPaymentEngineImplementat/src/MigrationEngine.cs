/*
 * Reports progress values while bringing a user's stored data to the current data version. On
 * subscription it records or reads the stored version and checks it. When the stored version
 * differs, it runs two migration routines in order and writes the new version only after both
 * complete.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Implementation.Migration;
using Quanotra.Payment.Storage.Store;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Engine.Implementation
{
    internal class MigrationEngine : Engine, IMigrationEngine
    {
        private static readonly String Version = "1.2";

        public MigrationEngine(IStore store) 
            : base(store) { }

        public override void Dispose() {}

        public IObservable<Double> TryMigrate(IUserConfig config)
        {
            return Observable.Create<Double>((observer, ct) =>
            {
                try
                {
                    // When TryInsertVersion returns true, the data is taken as already current and
                    // nothing runs; otherwise the version already stored is read back.
                    var oldVersion = this.Store.TryInsertVersion(config, MigrationEngine.Version) ? 
                        MigrationEngine.Version : this.Store.GetVersion(config);

                    this.Store.CheckVersion(config, MigrationEngine.Version);

                    if (oldVersion != MigrationEngine.Version)
                    {
                        // Concat starts the second routine only after the first completes, and
                        // both receive the version read before migrating.
                        var migration = MigrationRoutines.Instance.From_1_0_To_1_1(config, this.Store, oldVersion)
                            .Concat(MigrationRoutines.Instance.From_1_1_To_1_2(config, this.Store, oldVersion));

                        migration.Subscribe(
                            value => observer.OnNext(value),
                            ex => observer.OnError(ex),
                            () =>
                            {
                                this.Store.UpdateVersion(config, MigrationEngine.Version);

                                observer.OnCompleted();
                            }, ct);
                    }
                    else
                    {
                        observer.OnCompleted();
                    }
                }
                catch(Exception ex)
                {
                    observer.OnError(ex);
                }

                // The subscribe function returns at once; the forwarded migration notifications
                // end the stream, and the token cancels the inner subscription.
                return Task.FromResult(true);
            });
        }
    }
}
