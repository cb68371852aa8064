// ReSharper disable RedundantBoolCompare
namespace Quanotra.Payment.Engine.Implementation.Bvr
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Base;
    using Base.Config;
    using Base.Extensions;

    using Model.Bvr;

    using Exceptions;
    using Quanotra.Payment.Engine.Bvr;

    using Storage.Exceptions;
    using Storage.File;
    using Storage.Store;

    using Quanotra.Payment.Engine.Utils;

    /// <summary>
    /// Keeps BVR notifications as JSON files named by their Identification under
    /// Bvrs/Statuses/&lt;status&gt;, and moves them between the Received and Acknowledged folders.
    /// A status folder may also hold a file named sorting.json, which counts and listings exclude.
    /// </summary>
    internal class BvrEngine : Engine,
                               IBvrEngine
    {
        #region Constructors
        public BvrEngine(IStore store)
            : base(store)
        {
            // The sorted index is built once over the Acknowledged folder path and shared by every
            // call on this engine. Acknowledging and unacknowledging update it for each
            // notification and call Save once after their loop.
            this.SortedFolder = new SortedFolder(this.Store, this.GetStatusPath(BvrStatuses.Acknowledged));
        }

        #endregion

        public override void Dispose()
        {
        }

        /// <summary>
        /// A notification already present under Received or Acknowledged is skipped, so adding it
        /// again never puts an acknowledged one back into Received. Only ids written by this call
        /// are returned.
        /// </summary>
        public IEnumerable<string> AddBvrs(IUserConfig config, params IBvrNotification[] bvrNotifications)
        {
            var addedBvrIds = new List<string>();

            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
            foreach (var bvr in bvrNotifications)
            {
                // The export runs outside the try, so an error from the factory escapes as raised
                // instead of as EngineOperationException.
                string content = factory.ExportToJson(bvr);
                try
                {
                    if (!this.BvrExists(config, BvrStatuses.Received, bvr.Identification)
                        && !this.BvrExists(config, BvrStatuses.Acknowledged, bvr.Identification))
                    {
                        this.Store.WriteFile(config, this.GetPath(config, BvrStatuses.Received, bvr.Identification), content.ToUTF8Bytes());
                        addedBvrIds.Add(bvr.Identification);
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not add to the Received list the bvr with id {0}", bvr.Identification), EngineOperationException.Errors.CouldNotAddBvrToReceived, e);
                }
            }

            return addedBvrIds;
        }

        /// <summary>
        /// Moves each listed id from Received to Acknowledged. Ids that are not under Received,
        /// whether unknown or already acknowledged, are skipped without error and left out of the
        /// result.
        /// </summary>
        public IEnumerable<string> SetBvrsAcknowledged(IUserConfig config, params string[] bvrIds)
        {
            var ackedBvrsIds = new List<string>();

            foreach (var bvrId in bvrIds)
            {
                try
                {
                    if (this.BvrExists(config, BvrStatuses.Received, bvrId))
                    {
                        this.Store.MoveFile(config, this.GetPath(config, BvrStatuses.Received, bvrId), this.GetPath(config, BvrStatuses.Acknowledged, bvrId));
                        // The notification is read back from its new location so it can be sorted
                        // by its AccountingDate; one without that date sorts as the oldest.
                        this.AddSortingInfo(config, this.GetBvr(config, BvrStatuses.Acknowledged, bvrId));
                        ackedBvrsIds.Add(bvrId);
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not move the bvr with id {0} from the Received to the Acknowledged list", bvrId), EngineOperationException.Errors.CouldNotMoveBvrToAck, e);
                }
            }

            // Save is reached only when no exception leaves the loop; files moved before a failure
            // stay in Acknowledged, and this call does not save their sort entries.
            this.SortedFolder.Save(config);
            return ackedBvrsIds;
        }

        /// <summary>
        /// Mirror of SetBvrsAcknowledged: moves ids from Acknowledged back to Received and takes
        /// them out of the sorted index. Ids not under Acknowledged are skipped.
        /// </summary>
        public IEnumerable<string> UnackBvrs(IUserConfig config, params string[] bvrIds)
        {
            var unackedBvrsIds = new List<string>();

            foreach (string bvrId in bvrIds)
            {
                try
                {
                    if (this.BvrExists(config, BvrStatuses.Acknowledged, bvrId))
                    {
                        this.Store.MoveFile(config, this.GetPath(config, BvrStatuses.Acknowledged, bvrId), this.GetPath(config, BvrStatuses.Received, bvrId));
                        // The notification is read back from Received after the move, and its
                        // AccountingDate gives the same key that was used when it was added, so
                        // RemoveElementId can find the entry.
                        this.RemoveSortingInfo(config, this.GetBvr(config, BvrStatuses.Received, bvrId));
                        unackedBvrsIds.Add(bvrId);
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not move the bvr with id {0} from the Acknowledged to the Received list", bvrId), EngineOperationException.Errors.CouldNotUnackBvr, e);
                }
            }

            this.SortedFolder.Save(config);
            return unackedBvrsIds;
        }

        public Boolean BvrExists(IUserConfig config, BvrStatuses status, string bvrId)
        {
            return this.Store.FileDoesExist(config, this.GetPath(config, status, bvrId));
        }

        public int GetBvrsCount(IUserConfig config, BvrStatuses status)
        {
            // Counts the file names in the status folder without any sorting.json. For example, 5
            // notifications plus sorting.json in Acknowledged give 5.
            return this.Store.GetAllFilesNames(config, this.GetStatusPath(status)).Count(fileName => fileName != "sorting.json");
        }

        public IEnumerable<string> GetAcknowledgedBvrsIds(IUserConfig config, int ignoredBvrsCount, int totalBvrs)
        {
            // Pages through the sorted index, not the folder listing, so only acknowledged ids in
            // sort order come back. ToList enumerates them now, at call time.
            return this.SortedFolder.GetElementsIds(config, ignoredBvrsCount, totalBvrs).ToList();
        }

        /// <summary>
        /// Nothing is read until the observable is subscribed, and each subscription reads the
        /// store again. Each id goes through GetBvr, so an id in bvrsIds with no file sends the
        /// read error to OnError and ends the sequence.
        /// </summary>
        public IObservable<IBvrNotification> GetBvrs(IUserConfig config, BvrStatuses status, IEnumerable<string> bvrsIds = null)
        {
            return Observable.Create<IBvrNotification>(async (observer, ct) =>
                    {
                        try
                        {
                            // With no ids given, every file name in the status folder is used,
                            // except the sorting index of Acknowledged.
                            foreach (string bvrId in bvrsIds ?? this.Store.GetAllFilesNames(config, this.GetStatusPath(status)).Where(fileName => fileName != "sorting.json"))
                            {
                                // Cancellation is checked only between notifications. When it is
                                // set, the loop stops and the sequence ends with
                                // TaskCanceledException instead of OnCompleted.
                                if (ct.IsCancellationRequested)
                                {
                                    break;
                                }

                                observer.OnNext(this.GetBvr(config, status, bvrId));
                            }

                            if (ct.IsCancellationRequested)
                            {
                                observer.OnError(new TaskCanceledException("GetBvrs"));
                            }
                            else
                            {
                                observer.OnCompleted();
                            }
                        }
                        catch (Exception e)
                        {
                            observer.OnError(e);
                        }

                        // The lambda awaits nothing before this point, so all the work is done by
                        // the time it returns, and an empty disposable is returned.
                        return await Task.FromResult(System.Reactive.Disposables.Disposable.Empty);
                    });
        }

        private void AddSortingInfo(IUserConfig config, IBvrNotification bvr)
        {
            // The date is written as eight digits, year then month then day, and parsed as an int,
            // so a later date gives a larger number. A missing date uses default(DateTime), whose
            // text 00010101 parses to 10101.
            int accountingDate = Int32.Parse(bvr.AccountingDate.GetValueOrDefault().ToString("yyyyMMdd", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            this.SortedFolder.AddElementId(config, accountingDate, bvr.Identification);
        }

        private void RemoveSortingInfo(IUserConfig config, IBvrNotification bvr)
        {
            // Builds the key exactly as AddSortingInfo does. The two must stay identical, or
            // removal looks for an entry under a different key.
            int accountingDate = Int32.Parse(bvr.AccountingDate.GetValueOrDefault().ToString("yyyyMMdd", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            this.SortedFolder.RemoveElementId(config, accountingDate, bvr.Identification);
        }

        /// <summary>
        /// Reads the file under the given status and decodes it as UTF-8 JSON through the factory.
        /// It adds no StoreException wrapping, so a missing file fails with whatever the store
        /// raises.
        /// </summary>
        public IBvrNotification GetBvr(IUserConfig config, BvrStatuses status, string bvrId)
        {
            var factory = InterfaceProvider.Provide<IBvrNotificationFactory>();
            var file = this.Store.GetFileContent(config, this.GetPath(config, status, bvrId));
            return factory.CreateFromJson(file.Content.ToUTF8String());
        }

        private string GetPath(IUserConfig config, BvrStatuses status, string element)
        {
            Utils.StorageUtils.Instance.CheckFileName(config, element);
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(this.GetStatusPath(status), element);
        }

        /// <summary>
        /// The folder name is the enum member's name, for example Received under Bvrs/Statuses,
        /// joined with the separator of IFileSystem.
        /// </summary>
        private string GetStatusPath(BvrStatuses status)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(this.GetContainerPath(), status.ToString());
        }

        private string GetContainerPath()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath("Bvrs", "Statuses");
        }

        #region Attributes
        private readonly SortedFolder SortedFolder;
        #endregion
    }
}
