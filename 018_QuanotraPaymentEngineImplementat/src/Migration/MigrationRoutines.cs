// ReSharper disable ArgumentsStyleNamedExpression
namespace Quanotra.Payment.Engine.Implementation.Migration
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Base;
    using Base.Config;
    using Base.Extensions;
    using Base.Utils;

    using Business.Bvr;
    using Model.Bvr;

    using Storage.File;
    using Storage.Log;
    using Storage.Store;
    using Quanotra.Payment.Engine.Utils;

    /// <summary>
    /// Holds store upgrade steps. Each returns an observable of progress fractions and emits
    /// nothing for a storeVersion it does not handle. From_1_0_To_1_1 moves folders;
    /// From_1_1_To_1_2 rewrites notifications that lack an AccountingDate.
    /// </summary>
    internal class MigrationRoutines
    {
        public IObservable<Double> From_1_1_To_1_2(IUserConfig config, IStore store, string storeVersion)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var receivedBvrsPath = fileSystem.CombinePath(new[] { "Bvrs", "Statuses", "Received" });
            var ackedBvrsPath = fileSystem.CombinePath(new[] { "Bvrs", "Statuses", "Acknowledged" });
            // Concat migrates Received completely before Acknowledged starts. Each part reports
            // its own running fraction from 0, so the combined stream starts over at the second
            // part instead of continuing.
            return Observable.Concat(this.MigrateReceivedBvrs(config, store, receivedBvrsPath, storeVersion), this.MigrateAckedBvrs(config, store, ackedBvrsPath, storeVersion));
        }

        /// <summary>
        /// Reports progress per chunk of 25 rewritten notifications, plus a last partial chunk,
        /// divided by filesCount. For example, 60 undated files among 100 give 0.25, 0.50 and 0.60.
        /// </summary>
        private IObservable<Double> MigrateReceivedBvrs(IUserConfig config, IStore store, string folderPath, string storeVersion)
        {
            // Accepts 1.0 as well as 1.1 and reads the Bvrs/Statuses paths that From_1_0_To_1_1
            // moves folders into. filesCount is taken when this method is called, before anything
            // subscribes.
            if (storeVersion == "1.0" || storeVersion == "1.1")
            {
                var logger = InterfaceProvider.Provide<ILogger>();
                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var v11Parser = InterfaceProvider.Provide<IV11Parser>();
                var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
                int filesCount = store.GetAllFilesNames(config, folderPath).Count();

                // Only notifications without an AccountingDate are parsed again from their stored
                // V11Line. The rest are left as they are and do not count toward progress.
                return
                    store.GetAllFiles(config, folderPath)
                         .Select(file => factory.CreateFromJson(file.Content.ToUTF8String()))
                         .Where(bvr => !bvr.AccountingDate.HasValue)
                         .Do(bvr =>
                             {
                                 // The rewrite goes to the path built from the notification's
                                 // Identification, not to the name of the file it was read from.
                                 var bvrFilePath = fileSystem.CombinePath(folderPath, bvr.Identification);
                                 try
                                 {
                                     var v11ParsedBvr = v11Parser.FromLine(config, bvr.Identification, bvr.V11Line);
                                     store.WriteFile(config, bvrFilePath, factory.ExportToJson(v11ParsedBvr).ToUTF8Bytes());
                                 }
                                 catch (Exception)
                                 {
                                     // A notification whose line fails to parse or write is logged
                                     // and its file removed, so the migration drops it instead of
                                     // failing.
                                     logger.WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Engine::MigrationEngine - Cannot migrate bvr with id {0} having v11 line\n{1}", bvr.Identification, bvr.V11Line));
                                     store.RemoveFile(config, bvrFilePath);
                                 }
                             })
                         .Buffer(count: 25)
                         .Scan(0.0,
                               (percentage, chunk) => percentage + (((double)chunk.Count) / filesCount));
            }

            return Observable.Empty<Double>();
        }

        /// <summary>
        /// Does the same rewrite as MigrateReceivedBvrs but inside Observable.Create, so sort
        /// entries can be added from the reparsed dates and saved once at the end. The inner
        /// subscription is tied to ct, so disposing the outer subscription cancels it.
        /// </summary>
        private IObservable<Double> MigrateAckedBvrs(IUserConfig config, IStore store, string folderPath, string storeVersion)
        {
            return Observable.Create<Double>((observer, ct) =>
                {
                    if (storeVersion == "1.0" || storeVersion == "1.1")
                    {
                        var logger = InterfaceProvider.Provide<ILogger>();
                        var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                        var v11Parser = InterfaceProvider.Provide<IV11Parser>();
                        var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
                        int filesCount = store.GetAllFilesNames(config, folderPath).Count();

                        // A new SortedFolder over the Acknowledged path receives an entry for each
                        // successfully reparsed notification.
                        var sortedFolder = new SortedFolder(store, folderPath);
                        store.GetAllFiles(config, folderPath)
                             .Where(file => file.FileName != "sorting.json")
                             .Select(file => factory.CreateFromJson(file.Content.ToUTF8String()))
                             .Where(bvr => !bvr.AccountingDate.HasValue)
                             .Do(bvr =>
                                 {
                                     var bvrFilePath = fileSystem.CombinePath(folderPath, bvr.Identification);
                                     try
                                     {
                                         var v11ParsedBvr = v11Parser.FromLine(config, bvr.Identification, bvr.V11Line);
                                         store.WriteFile(config, bvrFilePath, factory.ExportToJson(v11ParsedBvr).ToUTF8Bytes());

                                         // Retreive dates to add sort info
                                         int accountingDate = Int32.Parse(v11ParsedBvr.AccountingDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                                         sortedFolder.AddElementId(config, accountingDate, v11ParsedBvr.Identification);
                                     }
                                     catch (Exception)
                                     {
                                         logger.WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Engine::MigrationEngine - Cannot migrate bvr with id {0} having v11 line\n{1}", bvr.Identification, bvr.V11Line));
                                         store.RemoveFile(config, bvrFilePath);
                                     }
                                 })
                             .Buffer(count: 25)
                             .Scan(0.0, (percentage, chunk) => percentage + (((double)chunk.Count) / filesCount))
                             .Subscribe(observer.OnNext, observer.OnError,
                                        () =>
                                        {
                                            // The index is saved only on normal completion; an
                                            // error goes to OnError without saving it.
                                            sortedFolder.Save(config);
                                            observer.OnCompleted();
                                        }, ct);
                    }
                    else
                    {
                        observer.OnCompleted();
                    }

                    return Task.FromResult(true);
                });
        }

        /// <summary>
        /// For a 1.0 store, moves Received and then Acknowledged from Queues/Bvr to Bvrs/Statuses,
        /// reporting 0.5 after the first and 1.0 after the second. A missing old folder is skipped
        /// but still reported. Any other version completes at once with no progress.
        /// </summary>
        public IObservable<Double> From_1_0_To_1_1(IUserConfig config, IStore store, string storeVersion)
        {
            return Observable.Create<double>((observer, cancel) =>
                {
                    try
                    {
                        if (storeVersion == "1.0")
                        {
                            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                            var oldReceivedPath = fileSystem.CombinePath(new[] { "Queues", "Bvr", "Received" });
                            var newReceivedPath = fileSystem.CombinePath(new[] { "Bvrs", "Statuses", "Received" });
                            var oldAcknowledgedPath = fileSystem.CombinePath(new[] { "Queues", "Bvr", "Acknowledged" });
                            var newAcknowledgedPath = fileSystem.CombinePath(new[] { "Bvrs", "Statuses", "Acknowledged" });

                            if (store.FolderDoesExist(config, oldReceivedPath))
                            {
                                store.MoveFolder(config, oldReceivedPath, newReceivedPath);
                            }

                            observer.OnNext(0.50);

                            if (store.FolderDoesExist(config, oldAcknowledgedPath))
                            {
                                store.MoveFolder(config, oldAcknowledgedPath, newAcknowledgedPath);
                            }

                            observer.OnNext(1.0);
                        }

                        observer.OnCompleted();
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return Task.FromResult(true);
                });
        }

        #region Singleton

        private static MigrationRoutines instance;

        /// <summary>
        /// The single instance is created on first read and reused afterwards.
        /// </summary>
        public static MigrationRoutines Instance
        {
            get
            {
                if (MigrationRoutines.instance == null)
                {
                    MigrationRoutines.instance = new MigrationRoutines();
                }

                return MigrationRoutines.instance;
            }
        }

        private MigrationRoutines()
        {
        }

        #endregion
    }
}
