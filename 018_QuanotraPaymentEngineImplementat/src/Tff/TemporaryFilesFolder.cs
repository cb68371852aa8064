/*
 * Keeps a flat folder of temporary files, named TFF, in the store, addressed by file name. Add,
 * remove and delete-all wrap StoreException in an EngineOperationException with TFF error codes.
 * Counting, listing and reads let store errors pass. Each single-file path is built only after the
 * name passes the file-name check.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System;
using System.Linq;

namespace Quanotra.Payment.Engine.Implementation.Tff
{
    internal class TemporaryFilesFolder : Engine, Quanotra.Payment.Engine.Tff.ITemporaryFilesFolder
    {
        public TemporaryFilesFolder(IStore store) 
            : base(store) { }

        public override void Dispose() { }

        /// <summary>
        /// Files whose name already exists are skipped, not overwritten. The loop stops at the
        /// first failure, and earlier files stay written.
        /// </summary>
        public void AddFiles(IUserConfig config, params IFile[] files)
        {
            foreach (var file in files)
            {
                try
                {
                    // An invalid FileName throws EngineOperationException from the name check,
                    // which the StoreException handler does not catch.
                    if (!this.FileExists(config, file.FileName))
                    {
                        this.Store.WriteFile(config, this.GetPath(config, file.FileName), file.Content);
                    }
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException($"Could not add the TFF file {file.FileName}", EngineOperationException.Errors.CouldNotAddTffFile, ex);
                }
            }
        }

        /// <summary>
        /// Stops at the first failing name, and earlier names have already been removed by then.
        /// </summary>
        public void RemoveFiles(IUserConfig config, params String[] filesNames)
        {
            foreach (var fileName in filesNames)
            {
                try
                {
                    this.Store.RemoveFile(config, this.GetPath(config, fileName));
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException($"Could not remove the TFF file {fileName}", EngineOperationException.Errors.CouldNotRemoveTffFile, ex);
                }
            }
        }

        /// <summary>
        /// Deletes the TFF folder itself in one store call, and on failure reuses the remove error
        /// code.
        /// </summary>
        public void DeleteAllFiles(IUserConfig config)
        {
            try
            {
                this.Store.DeleteFolder(config, this.GetTffPath());
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException($"Could not delete all TFF files", EngineOperationException.Errors.CouldNotRemoveTffFile, ex);
            }
        }

        public Int32 GetFilesCount(IUserConfig config)
        {
            return this.Store.GetAllFilesNames(config, this.GetTffPath()).Count();
        }

        /// <summary>
        /// Returns the store's observable directly, with no name checks and no error wrapping.
        /// </summary>
        public IObservable<IFile> GetAllFiles(IUserConfig config)
        {
            return this.Store.GetAllFiles(config, this.GetTffPath());
        }

        /// <summary>
        /// Validates the name first, then returns the store's IFile as it comes.
        /// </summary>
        public IFile GetFile(IUserConfig config, String fileName)
        {
            return this.Store.GetFileContent(config, this.GetPath(config, fileName));
        }

        public bool FileExists(IUserConfig config, String fileName)
        {
            return this.Store.FileDoesExist(config, this.GetPath(config, fileName));
        }

        private String GetPath(IUserConfig config, String element)
        {
            StorageUtils.Instance.CheckFileName(config, element);
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { this.GetTffPath(), element });
        }

        private String GetTffPath()
        {
            return "TFF";
        }
    }
}
