using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Buckets;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Engine.Implementation.Buckets
{
    /// <summary>
    /// The concrete implementation of the <see cref="ITemporaryFilesFolder"/>.
    /// </summary>
    internal class TemporaryFilesFolder : ITemporaryFilesFolder
    {
        /// <summary>
        /// Store obtained once at construction and shared by every call on this instance.
        /// </summary>
        private readonly IStore Store;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemporaryFilesFolder"/> class.
        /// </summary>
        public TemporaryFilesFolder()
        {
            this.Store = InterfaceProvider.Provide<IStore>();
        }

        /// <summary>
        /// Adds the files to the TFF to the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="files">The files to add.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void AddFiles(IUserConfig config, params IFile[] files)
        {
            foreach (IFile file in files)
            {
                try
                {
                    // Keyed by file name; an existing name is skipped, so rewriting a temporary
                    // file needs a remove first.
                    if (!this.FileExists(config, file.FileName))
                    {
                        this.Store.AddFileToBucket(config, "TFF", file.FileName, file.Content);
                    }
                }
                catch (StoreException ex)
                {
                    // Files added earlier in the batch stay stored when this one fails.
                    throw new EngineOperationException(string.Format("Could not add the TFF file {0}", file.FileName), ex);
                }
            }
        }

        /// <summary>
        /// Removes the files from the TFF from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="filesNames">The name of the files to removes.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void RemoveFiles(IUserConfig config, params string[] filesNames)
        {
            foreach (string fileName in filesNames)
            {
                try
                {
                    // A failure stops the loop; earlier removals are kept.
                    this.Store.RemoveFileFromBucket(config, "TFF", fileName);
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException(string.Format("Could not remove the TFF file {0}", fileName), ex);
                }
            }
        }

        /// <summary>
        /// Deletes all files from the TFF from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void DeleteAllFiles(IUserConfig config)
        {
            try
            {
                // Removes the whole "TFF" bucket for this user.
                this.Store.DestroyBucket(config, "TFF");
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not delete all TFF files", ex);
            }
        }

        /// <summary>
        /// Gets all files stored in the TFF from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <returns>All file stored in the TFF from the store.</returns>
        public IEnumerable<IFile> GetAllFiles(IUserConfig config)
        {
            // ToList forces every file to load now, so each content read happens within this call
            // rather than later during the caller's enumeration.
            return this.GetAllFilesExpression(config).ToList();
        }

        /// <summary>
        /// Gets the file with the specified name.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>The file with the specified name.</returns>
        public IFile GetFile(IUserConfig config, string fileName)
        {
            // Not wrapped; store failures reach the caller unconverted.
            return this.Store.GetFileFromBucket(config, "TFF", fileName);
        }

        /// <summary>
        /// Checks whether a file exists within the engine.
        /// Returns true if the file exists, false otherwise.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="fileName">The file name of the file to check.</param>
        /// <returns>True if the file exists, false otherwise.</returns>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public bool FileExists(IUserConfig config, string fileName)
        {
            try
            {
                return this.Store.FileDoesExistInBucket(config, "TFF", fileName);
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not check if the TFF file exists", ex);
            }
        }

        /// <summary>
        /// Lazy iterator: one store read per file name, e.g. three names give one listing call and
        /// three file reads.
        /// </summary>
        private IEnumerable<IFile> GetAllFilesExpression(IUserConfig config)
        {
            IEnumerable<string> filesNames = this.Store.GetAllFilesNamesFromBucket(config, "TFF");

            foreach (string fileName in filesNames)
            {
                // A name listed but gone by the time it is read fails here, ending the whole
                // GetAllFiles call.
                IFile bvrImage = this.Store.GetFileFromBucket(config, "TFF", fileName);

                yield return bvrImage;
            }
        }
    }
}
