/*
 * Keeps archived payment orders in a store under Payments/Archive, moving order folders to and
 * from Payments/Orders and reading archived order info and payments. Each archived order is a
 * folder named by its Guid in "N" format, holding info.json and one subfolder per payment status
 * with one JSON file per payment. A SortedFolder index keyed by archiving day is kept in step with
 * each move and serves paged id listings. Store errors during a move are rethrown as
 * EngineOperationException with an error code for that operation.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Engine.Utils;
using Quanotra.Payment.Storage.File;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using static Quanotra.Payment.Base.InterfaceProvider;

namespace Quanotra.Payment.Engine.Implementation.Payment
{
    internal class
        ArchiveEngine : Engine, IArchiveEngine
    {
        /// <summary>
        /// Index of archived order ids, rooted at the archive path, ordered by a numeric day key
        /// and saved after each change.
        /// </summary>
        private readonly
        SortedFolder SortedFolder;

        public ArchiveEngine ( Storage.Store.IStore store )
            : base ( store )
        {
            SortedFolder = new SortedFolder ( store, this.GetArchivePath () );
        }

        public override void Dispose ()
        {
            // Do nothing
        }

        /// <summary>
        /// Moves the folder only when the order is not already in the archive. The info is read
        /// after the move because GetOrderInfo looks only in the archive.
        /// </summary>
        public void MoveOrderToArchive ( IUserConfig config, Guid orderId )
        {
            try
            {
                if ( !this.OrderExists ( config, orderId ) )
                {
                    var orderPathDirectory = Provide<IFileSystem>().CombinePath ( this.GetOrdersPath (), orderId.ToString ( "N" ) );
                    var archivePathDirectory = Provide<IFileSystem>().CombinePath ( this.GetArchivePath (), orderId.ToString ( "N" ) );
                    Store.MoveFolder ( config, orderPathDirectory, archivePathDirectory );

                    var orderInfo = this.GetOrderInfo ( config, orderId );
                    this.AddSortInfo ( config, orderInfo );
                }
            }
            catch ( Storage.Exceptions.StoreException exception )
            {
                throw new EngineOperationException ( String.Format ( CultureInfo.InvariantCulture, "Could not move to Archive the order with id {0}", orderId ), EngineOperationException.Errors.CouldNotMoveToArchive, exception );
            }
        }

        /// <summary>
        /// Fails if the order is not archived or if any of its payment ids can still be found by
        /// PaymentEngine. Info is read and the index entry removed before the folder moves, since
        /// lookups only see the archive location.
        /// </summary>
        public void UnarchiveOrder ( IUserConfig config, Guid orderId )
        {
            try
            {
                if ( !this.OrderExists ( config, orderId ) )
                {
                    throw new EngineOperationException ( "Order does not exist", EngineOperationException.Errors.OrderDoesNotExist );
                }
                if ( !this.CanUnarchiveOrder ( config, orderId ) )
                {
                    throw new EngineOperationException ( "Cannot unarchive order because some of its payments ids already exist in active orders or pending payments", EngineOperationException.Errors.CouldNotUnarchive );
                }
                var orderPathDirectory = Provide<IFileSystem>().CombinePath ( this.GetOrdersPath (), orderId.ToString ( "N" ) );
                var orderInfo = this.GetOrderInfo ( config, orderId );
                this.RemoveSortingInfo ( config, orderInfo );
                Store.MoveFolder ( config, this.GetOrderPath ( config, orderId ), orderPathDirectory );
            }
            catch ( Storage.Exceptions.StoreException exception )
            {
                throw new EngineOperationException ( String.Format ( CultureInfo.InvariantCulture, "Could not remove from Archive the order with id {0}", orderId ), EngineOperationException.Errors.CouldNotMoveFromArchive, exception );
            }
        }

        /// <summary>
        /// Looks only at the archive location, so an order still under Payments/Orders reports
        /// false.
        /// </summary>
        public bool OrderExists ( IUserConfig config, Guid orderId )
        {
            return Store.FolderDoesExist ( config, this.GetOrderPath ( config, orderId ) );
        }

        /// <summary>
        /// Skips ignoredOrdersCount ids and takes up to totalOrders in index order. ToList makes
        /// each Guid parse happen during this call rather than when the result is enumerated later.
        /// </summary>
        public IEnumerable<Guid> GetOrdersIds ( IUserConfig config, int ignoredOrdersCount, int totalOrders )
        {
            return this.SortedFolder.GetElementsIds ( config, ignoredOrdersCount, totalOrders )
                                    .Select ( orderIdText => new Guid ( orderIdText ) )
                                    .ToList ();
        }

        /// <summary>
        /// Returns null when the order is not in the archive; otherwise builds the info from the
        /// UTF-8 text of info.json.
        /// </summary>
        public Model.Payment.IOrderInfo GetOrderInfo ( IUserConfig config, Guid orderId )
        {
            if ( this.OrderExists ( config, orderId ) )
            {
                var factory = Provide<Model.Payment.Factories.IOrderInfoFactory> ();
                var infoPath = Provide<IFileSystem>().CombinePath ( this.GetOrderPath ( config, orderId ), "info.json" );
                return factory.CreateFromJson ( Store.GetFileContent ( config, infoPath ).Content.ToUTF8String () );
            }
            return null;
        }

        /// <summary>
        /// Counts the files in the status folder, blocking the caller until the observable
        /// completes.
        /// </summary>
        public int GetPaymentsFromOrderCount ( IUserConfig config, Guid orderId, PaymentStatuses status )
        {
            var paymentsStatusPath = this.GetStatusPath ( config, orderId, status );
            return Store.GetAllFiles ( config, paymentsStatusPath ).Count ().ToTask ().Result;
        }

        /// <summary>
        /// Lazy: files are read and parsed only when the observable is subscribed, one payment per
        /// file.
        /// </summary>
        public IObservable<Model.Payment.IAtomicPayment> GetPaymentsFromOrder ( IUserConfig config, Guid orderId, PaymentStatuses status )
        {
            var factory = Provide<Model.Payment.Factories.IAtomicPaymentFactory> ();
            return Store.GetAllFiles ( config, this.GetStatusPath ( config, orderId, status ) )
                        .Select ( file => factory.CreateFromJson ( file.Content.ToUTF8String () ) );
        }

        /// <summary>
        /// The key is the archiving day read as a number, Y*10000 + M*100 + D, so keys compare in
        /// date order and stay well within Int32 range. The order info must carry an archiving
        /// date.
        /// </summary>
        private void AddSortInfo ( IUserConfig config, Model.Payment.IOrderInfo orderInfo )
        {
            /*
             * Sort by yyyyMMdd
             */
            var sortKey = Int32.Parse ( orderInfo.Dates.ArchivingDate.Value.ToString ( "yyyyMMdd", CultureInfo.InvariantCulture ), CultureInfo.InvariantCulture );

            // Adding and saving are separate steps; without Save the change stays in memory only.
            this.SortedFolder.AddElementId ( config, sortKey, orderInfo.OrderId.ToString ( "N" ) );
            this.SortedFolder.Save ( config );
        }

        /// <summary>
        /// Rebuilds the same key used when the order was archived, so the entry can be found and
        /// removed.
        /// </summary>
        private void RemoveSortingInfo ( IUserConfig config, Model.Payment.IOrderInfo orderInfo )
        {
            /*
             * Sort by yyyyMMdd
             */
            var sortKey = Int32.Parse ( orderInfo.Dates.ArchivingDate.Value.ToString ( "yyyyMMdd", CultureInfo.InvariantCulture ), CultureInfo.InvariantCulture );

            this.SortedFolder.RemoveElementId ( config, sortKey, orderInfo.OrderId.ToString ( "N" ) );
            this.SortedFolder.Save ( config );
        }

        /// <summary>
        /// Collects payment file names from the Released, Accepted, Rejected and Executed folders
        /// and counts those PaymentEngine can still find. Any hit blocks unarchiving, since
        /// restoring the order would repeat that id.
        /// </summary>
        private bool CanUnarchiveOrder ( IUserConfig config, Guid orderId )
        {
            var paymentEngine = new PaymentEngine ( this.Store );

            var count = Store.GetAllFilesNames ( config, GetStatusPath ( config, orderId, PaymentStatuses.Released ) )
                             .Concat ( Store.GetAllFilesNames ( config, GetStatusPath ( config, orderId, PaymentStatuses.Accepted ) ) )
                             .Concat ( Store.GetAllFilesNames ( config, GetStatusPath ( config, orderId, PaymentStatuses.Rejected ) ) )
                             .Concat ( Store.GetAllFilesNames ( config, GetStatusPath ( config, orderId, PaymentStatuses.Executed ) ) )
                             .Where ( paymentId => paymentEngine.CanFindPayment ( config, paymentId ) )
                             .Count ();

            return count == 0;
        }

        /// <summary>
        /// The folder name is the enum member's name, so renaming a member changes where its
        /// payments are looked up.
        /// </summary>
        private string GetStatusPath ( IUserConfig config, Guid orderId, PaymentStatuses status )
        {
            return Provide<IFileSystem>().CombinePath ( this.GetOrderPath ( config, orderId ), status.ToString () );
        }

        /// <summary>
        /// The "N" form of the Guid is passed to StorageUtils.CheckFileName before it is used as a
        /// folder name under the archive.
        /// </summary>
        private string GetOrderPath ( IUserConfig config, Guid orderId )
        {
            var name = orderId.ToString ( "N" );
            StorageUtils.Instance.CheckFileName ( config, name );
            return Provide<IFileSystem>().CombinePath ( this.GetArchivePath (), name );
        }

        private string GetArchivePath ()
        {
            return Provide<IFileSystem>().CombinePath ( this.GetContainerPath (), "Archive" );
        }

        private string GetOrdersPath ()
        {
            return Provide<IFileSystem>().CombinePath ( this.GetContainerPath (), "Orders" );
        }

        private string GetContainerPath ()
        {
            return "Payments";
        }
    }
}
