using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Buckets;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Buckets
{
    /// <summary>
    /// The concrete implementation of the <see cref="IDtaFileBucket"/>.
    /// </summary>
    internal class DtaFileBucket : IDtaFileBucket
    {
        /// <summary>
        /// Store obtained once at construction and shared by every call on this instance.
        /// </summary>
        private readonly IStore Store;

        /// <summary>
        /// Initializes a new instance of the <see cref="DtaFileBucket"/> class.
        /// </summary>
        public DtaFileBucket()
        {
            this.Store = InterfaceProvider.Provide<IStore>();
        }

        /// <summary>
        /// Adds the dta files to the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="dtaFiles">The dta files to add.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void AddDtaFiles(IUserConfig config, params IFile[] dtaFiles)
        {

            foreach (IFile dtaFile in dtaFiles)
            {
                try
                {
                    // Keyed by file name; a file whose name already exists is skipped, not
                    // overwritten.
                    if (!this.DtaFileExists(config, dtaFile.FileName))
                    {
                        this.Store.AddFileToBucket(config, "DtaFiles", dtaFile.FileName, dtaFile.Content);
                    }
                }
                catch (StoreException ex)
                {
                    // Files added earlier in the batch stay stored when this one fails.
                    throw new EngineOperationException(
                        string.Format("Could not add the dta file with name {0}",
                            dtaFile.FileName), ex);
                }
            }
        }

        /// <summary>
        /// Removes the dta files from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="dtaFilesNames">The dta files names to remove.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void RemoveDtaFiles(IUserConfig config, params string[] dtaFilesNames)
        {
            foreach (string dtaFileName in dtaFilesNames)
            {
                try
                {
                    // A failure stops the loop; earlier removals are kept.
                    this.Store.RemoveFileFromBucket(config, "DtaFiles", dtaFileName);
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException(
                        string.Format("Could not remove the dta file with name {0}",
                            dtaFileName), ex);
                }

            }
        }

        /// <summary>
        /// Deletes all dta files from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void DeleteAllDtaFiles(IUserConfig config)
        {
            try
            {
                // Removes the whole "DtaFiles" bucket for this user.
                this.Store.DestroyBucket(config, "DtaFiles");
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not delete all dta files", ex);
            }
        }

        /// <summary>
        /// Gets the dta file with the specified name.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="dtaFileName">Name of the dta file.</param>
        /// <returns>The dta file with the specified name.</returns>
        public IFile GetDtaFile(IUserConfig config, string dtaFileName)
        {
            // Not wrapped; an unknown name or store failure surfaces as the store reports it.
            return this.Store.GetFileFromBucket(config, "DtaFiles", dtaFileName);
        }

        /// <summary>
        /// Checks whether a dta file exists within the engine.
        /// Returns true if the dta file exists, false otherwise.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="dtaFileName">The file name of the dta file to check.</param>
        /// <returns>True if the dta file exists, false otherwise.</returns>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public bool DtaFileExists(IUserConfig config, string dtaFileName)
        {
            try
            {
                return this.Store.FileDoesExistInBucket(config, "DtaFiles", dtaFileName);
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not check if the dta file exists", ex);
            }
        }
    }
}
