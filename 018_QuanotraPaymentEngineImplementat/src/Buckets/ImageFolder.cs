using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Buckets;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Implementation.Buckets
{
    /// <summary>
    /// The concrete implementation of the <see cref="IImageFolder"/>.
    /// </summary>
    internal class ImageFolder : IImageFolder
    {
        /// <summary>
        /// Store obtained once at construction and shared by every call on this instance.
        /// </summary>
        private readonly IStore Store;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageFolder"/> class.
        /// </summary>
        public ImageFolder()
        {
            this.Store = InterfaceProvider.Provide<IStore>();
        }

        /// <summary>
        /// Adds the images to the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="files">The files to add.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void AddImages(IUserConfig config, params IFile[] files)
        {
            foreach (IFile file in files)
            {
                try
                {
                    // Images are keyed by file name; a name already present is skipped and its
                    // content is not replaced.
                    if (!this.ImageExists(config, file.FileName))
                    {
                        this.Store.AddFileToBucket(config, "BvrImages", file.FileName, file.Content);
                    }
                }
                catch (StoreException ex)
                {
                    // Images added earlier in the batch stay stored when this one fails.
                    throw new EngineOperationException(
                        string.Format("Could not add the BvrImages folder file {0}",
                            file.FileName), ex);
                }
            }

        }

        /// <summary>
        /// Removes the images from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="filesNames">The name of the files to removes.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void RemoveImages(IUserConfig config, params string[] filesNames)
        {
            foreach (string fileName in filesNames)
            {
                try
                {
                    // A failure stops the loop; earlier removals are kept.
                    this.Store.RemoveFileFromBucket(config, "BvrImages", fileName);
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException(
                        string.Format("Could not remove the BvrImages folder file {0}",
                            fileName), ex);
                }
            }

        }

        /// <summary>
        /// Deletes all images from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void DeleteAllImages(IUserConfig config)
        {
            try
            {
                // Removes the whole "BvrImages" bucket for this user.
                this.Store.DestroyBucket(config, "BvrImages");
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not delete all BvrImages folder files", ex);
            }
        }

        /// <summary>
        /// Gets all files names stored in the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <returns>All file names stored in the store.</returns>
        public IEnumerable<string> GetAllImagesNames(IUserConfig config)
        {
            // Not wrapped, so store failures reach the caller unconverted.
            return this.Store.GetAllFilesNamesFromBucket(config, "BvrImages");
        }

        /// <summary>
        /// Gets the image with the specified name.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>The image with the specified name.</returns>
        public IFile GetImage(IUserConfig config, string fileName)
        {
            // Not wrapped; an unknown name or store failure surfaces as the store reports it.
            return this.Store.GetFileFromBucket(config, "BvrImages", fileName);
        }

        /// <summary>
        /// Checks whether an image exists within the engine.
        /// Returns true if the image exists, false otherwise.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="fileName">The file name of the image to check.</param>
        /// <returns>True if the image exists, false otherwise.</returns>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public bool ImageExists(IUserConfig config, string fileName)
        {
            try
            {
                return this.Store.FileDoesExistInBucket(config, "BvrImages", fileName);
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not check if the BvrImages folder file exists", ex);
            }
        }
    }
}
