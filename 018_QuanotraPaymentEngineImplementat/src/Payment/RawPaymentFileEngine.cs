/*
 * Saves, reads and removes a payment order's raw file through the Store inherited from Engine. The
 * file is keyed by the order's Guid and by a flag that picks the archive or the live orders
 * folder. Every path is built by GetOrderPath, which formats the Guid and checks it with
 * StorageUtils.CheckFileName. Content and original file name are stored as two separate files, so
 * reading can give the file back its name.
 */
namespace Quanotra.Payment.Engine.Implementation.Payment
{
    using System;
    using System.Globalization;
    using System.Reactive.Linq;

    using Base;
    using Base.Config;
    using Base.Extensions;
    using Base.Utils;

    using Quanotra.Payment.Engine.Exceptions;
    using Quanotra.Payment.Engine.Payment;

    using Storage.File;
    using Storage.Exceptions;
    using Storage.Log;
    using Storage.Store;

    using Utils;

    /// <summary>
    /// Stores one raw payment order file per order, at Payments/Orders/&lt;id&gt;/rawfile or
    /// Payments/Archive/&lt;id&gt;/rawfile depending on fromArchive, and its file name beside it in
    /// rawfile.name.
    /// </summary>
    internal class RawPaymentFileEngine : Engine,
                                          IRawPaymentFileEngine
    {
        public RawPaymentFileEngine(IStore store)
            : base(store)
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// When the order folder does not exist, nothing is written and no error is raised. Content
        /// is written before the name, so a failure on the second write leaves a raw file without a
        /// name file, which GetRawFile reads like one stored without its name.
        /// </summary>
        public void AddRawFile(IUserConfig config,
                                 Boolean fromArchive,
                                 Guid orderId,
                                 IFile rawFile)
        {
            try
            {
                if (this.OrderExists(config, fromArchive, orderId))
                {
                    this.Store.WriteFile(config, this.GetRawFilePath(config, fromArchive, orderId), rawFile.Content);
                    this.Store.WriteFile(config, this.GetRawFileNamePath(config, fromArchive, orderId), rawFile.FileName.ToUTF8Bytes());
                }
            }
            catch (StoreException e)
            {
                throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not add the raw file of order with id {0}", orderId), EngineOperationException.Errors.CouldNotAddRawFile, e);
            }
        }

        /// <summary>
        /// The raw file is removed without any check, but the name file only when present, since a
        /// raw file can be stored without one. The first failure ends the loop, and earlier orders
        /// stay removed.
        /// </summary>
        public void RemoveRawFiles(IUserConfig config,
                                     Boolean fromArchive,
                                     params Guid[] ordersIds)
        {
            foreach (Guid orderId in ordersIds)
            {
                try
                {
                    this.Store.RemoveFile(config, this.GetRawFilePath(config, fromArchive, orderId));
                    if (this.Store.FileDoesExist(config, this.GetRawFileNamePath(config, fromArchive, orderId)))
                    {
                        this.Store.RemoveFile(config, this.GetRawFileNamePath(config, fromArchive, orderId));
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not remove the raw file of order with id {0}", orderId), EngineOperationException.Errors.CouldNotRemoveRawFile, e);
                }
            }
        }

        public IFile GetRawFile(IUserConfig config,
                                Boolean fromArchive,
                                Guid orderId)
        {
            // Any exception is wrapped here, not only StoreException, so a missing raw file or a
            // factory failure both surface as CouldNotGetRawFile.
            try
            {
                var rawFile = this.Store.GetFileContent(config, this.GetRawFilePath(config, fromArchive, orderId));
                var namePath = this.GetRawFileNamePath(config, fromArchive, orderId);
                // A raw file stored without its name (older stores) keeps the name "rawfile".
                if (this.Store.FileDoesExist(config, namePath))
                {
                    var fileName = this.Store.GetFileContent(config, namePath).Content.ToUTF8String();
                    return InterfaceProvider.Provide<IFileFactory>().Create(fileName, rawFile.Content);
                }
                return rawFile;
            }
            catch (Exception e)
            {
                throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot find a file copy for the order with id {0}", orderId), EngineOperationException.Errors.CouldNotGetRawFile, e);
            }
        }

        public Boolean RawFileExists(IUserConfig config,
                                       Boolean fromArchive,
                                       Guid orderId)
        {
            // Checks only the content file; the name file does not count.
            return this.Store.FileDoesExist(config, this.GetRawFilePath(config, fromArchive, orderId));
        }

        public Boolean OrderExists(IUserConfig config,
                                     Boolean fromArchive,
                                     Guid orderId)
        {
            // An order counts as present when its folder exists, whether or not it holds a raw
            // file.
            return this.Store.FolderDoesExist(config, this.GetOrderPath(config, fromArchive, orderId));
        }

        private string GetRawFilePath(IUserConfig config,
                                      Boolean fromArchive,
                                      Guid orderId)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(this.GetOrderPath(config, fromArchive, orderId), "rawfile");
        }

        private string GetRawFileNamePath(IUserConfig config,
                                          Boolean fromArchive,
                                          Guid orderId)
        {
            // The name file sits beside the content, at rawfile.name in the same order folder.
            return this.GetRawFilePath(config, fromArchive, orderId) + ".name";
        }

        private string GetOrderPath(IUserConfig config,
                                    Boolean fromArchive,
                                    Guid orderId)
        {
            // Format "N" gives 32 lowercase hex digits with no hyphens or braces. The same Guid
            // always maps to the same folder name.
            string fileName = orderId.ToString("N");
            StorageUtils.Instance.CheckFileName(config, fileName);
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(this.GetOrdersPath(fromArchive), fileName);
        }

        private string GetOrdersPath(Boolean fromArchive)
        {
            // The flag chooses between the two order folders; the same Guid can exist under both.
            string subFolderName = fromArchive
                                        ? "Archive"
                                        : "Orders";
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(this.GetContainerPath(), subFolderName);
        }

        private string GetContainerPath()
        {
            return "Payments";
        }
    }
}
