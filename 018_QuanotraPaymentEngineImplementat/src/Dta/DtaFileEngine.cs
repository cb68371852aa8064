/*
 * Stores, reads and removes the raw dta file of a payment order through the store obtained from
 * InterfaceProvider. Each order has its own folder, and the file sits at Payments/Orders/<order
 * id>/raw.dta. Every public method builds that path the same way, nesting the container, the
 * orders folder, the order folder and the file name. AddDtaFile writes only when the order folder
 * already exists. Store failures during adding or removing are rethrown as
 * EngineOperationException with a distinct code, while reads and existence checks pass store
 * exceptions through unchanged.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Dta;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Store;
using System;

namespace Quanotra.Payment.Engine.Implementation.Dta
{
    internal class DtaFileEngine : IDtaFileEngine
    {
        private readonly IStore Store;

        public DtaFileEngine()
        {
            Store = InterfaceProvider.Provide<IStore>();
        }

        public void AddDtaFile(IUserConfig config, Guid dtaOrderId, IFile dtaFile)
        {
            try
            {
                // When the order folder is missing, nothing is written and no error is raised, so
                // callers cannot tell a skipped write from a successful one.
                if (OrderExists(config, dtaOrderId))
                {
                    Store.WriteFile(config, GetDtaFilePath(config, dtaOrderId), dtaFile.Content);
                }
            }
            catch (StoreException e)
            {
                throw new EngineOperationException(string.Format("Could not add the dta file of order with id {0}", dtaOrderId),
                    EngineOperationException.DtaFileAddError, e);
            }
        }

        public void RemoveDtaFiles(IUserConfig config, params Guid[] dtaOrdersIds)
        {
            // Files are removed one at a time. A failure stops the loop, so files removed earlier
            // stay removed and later ids are not attempted.
            foreach (var dtaOrderId in dtaOrdersIds)
            {
                try
                {
                    Store.RemoveFile(config, GetDtaFilePath(config, dtaOrderId));
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format("Could not remove the dta file of order with id {0}", dtaOrderId),
                           EngineOperationException.DtaFileRemoveError, e);
                }
            }
        }

        public IFile GetDtaFile(IUserConfig config, Guid dtaOrderId)
        {
            // There is no try/catch here, so a StoreException reaches the caller without being
            // wrapped.
            return Store.GetFileContent(config, GetDtaFilePath(config, dtaOrderId));
        }

        public bool DtaFileExists(IUserConfig config, Guid dtaOrderId)
        {
            return Store.FileDoesExist(config, GetDtaFilePath(config, dtaOrderId));
        }

        public bool OrderExists(IUserConfig config, Guid orderId)
        {
            return this.Store.FolderDoesExist(config, this.GetOrderPath(config, orderId));
        }

        private string GetDtaFilePath(IUserConfig config, Guid orderId)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(GetOrderPath(config, orderId), "raw.dta");
        }

        private string GetOrderPath(IUserConfig config, Guid orderId)
        {
            // The "N" format gives 32 hex digits with no hyphens. For example,
            // 0f8fad5b-d9cb-469f-a165-70867728950e becomes 0f8fad5bd9cb469fa16570867728950e, which
            // is used as the folder name.
            var fileName = orderId.ToString("N");
            // The generated name is validated against the user config before it is combined into
            // any path, so every dta path and order path goes through this check.
            StorageUtils.Instance.CheckFileName(config, fileName);
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(GetOrdersPath(), fileName);
        }

        private string GetOrdersPath()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(GetContainerPath(), "Orders");
        }

        private string GetContainerPath()
        {
            return "Payments";
        }
    }
}
