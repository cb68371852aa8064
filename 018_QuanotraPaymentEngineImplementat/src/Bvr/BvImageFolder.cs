/*
 * Keeps BV image files in one folder, Bvrs/BvImages, whose path is joined by the provided
 * IFileSystem, and reads, writes and deletes them through the Store inherited from Engine. Every
 * per-file path goes through GetPath, which first runs StorageUtils.CheckFileName on the name and
 * only then combines it with the folder path. A StoreException raised while adding or removing is
 * rethrown as EngineOperationException with the file name and an error code. Reads, listings and
 * existence checks add no wrapping, so store errors reach the caller as raised.
 */
namespace Quanotra.Payment.Engine.Implementation.Bvr
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Base;
    using Base.Config;
    using Base.Utils;

    using Quanotra.Payment.Engine.Bvr;
    using Quanotra.Payment.Engine.Exceptions;

    using Storage.Exceptions;
    using Storage.File;
    using Storage.Store;

    using Utils;

    internal class BvImageFolder : Engine,
                                   IBvImageFolder
    {
        public BvImageFolder(IStore store)
            : base(store)
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Skips any file whose name already exists, so an existing image is never overwritten, and
        /// returns only the names written by this call. A StoreException ends the loop at that
        /// file, and files earlier in the array stay written.
        /// </summary>
        public IEnumerable<string> AddImages(IUserConfig config, params IFile[] files)
        {
            var addedFileNames = new List<string>();

            foreach (var file in files)
            {
                try
                {
                    if (!this.ImageExists(config, file.FileName))
                    {
                        this.Store.WriteFile(config, this.GetPath(config, file.FileName), file.Content);
                        addedFileNames.Add(file.FileName);
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not add the BV image of file {0}", file.FileName), EngineOperationException.Errors.CouldNotAddBvImageFile, e);
                }
            }

            return addedFileNames;
        }

        /// <summary>
        /// RemoveFile is called without checking for the file first, so the store decides what a
        /// missing name does. The first failure ends the loop, and names before it are already
        /// removed.
        /// </summary>
        public void RemoveImages(IUserConfig config, params string[] filesNames)
        {
            foreach (var fileName in filesNames)
            {
                try
                {
                    this.Store.RemoveFile(config, this.GetPath(config, fileName));
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "Could not remove the BV images folder file {0}", fileName), EngineOperationException.Errors.CouldNotRemoveBvImageFile, e);
                }
            }
        }

        /// <summary>
        /// Removes the whole Bvrs/BvImages folder in one store call instead of file by file; a
        /// failure reuses the error code of single-file removal.
        /// </summary>
        public void DeleteAllImages(IUserConfig config)
        {
            try
            {
                this.Store.DeleteFolder(config, this.GetContainerPath());
            }
            catch (StoreException e)
            {
                throw new EngineOperationException("Could not delete all BV images folder files", EngineOperationException.Errors.CouldNotRemoveBvImageFile, e);
            }
        }

        public IEnumerable<string> GetAllImagesNames(IUserConfig config)
        {
            return this.Store.GetAllFilesNames(config, this.GetContainerPath());
        }

        public IFile GetImage(IUserConfig config,
                              string fileName)
        {
            return this.Store.GetFileContent(config, this.GetPath(config, fileName));
        }

        public Boolean ImageExists(IUserConfig config,
                                   string fileName)
        {
            return this.Store.FileDoesExist(config, this.GetPath(config, fileName));
        }

        /// <summary>
        /// The name check runs before the path is built, so a name that CheckFileName rejects never
        /// reaches the store.
        /// </summary>
        private string GetPath(IUserConfig config,
                               string element)
        {
            StorageUtils.Instance.CheckFileName(config, element);
            return InterfaceProvider.Provide<IFileSystem>().CombinePath(this.GetContainerPath(), element);
        }

        /// <summary>
        /// Takes no config, so the same relative folder path is used for every user; config only
        /// travels to the store calls.
        /// </summary>
        private string GetContainerPath()
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            return fileSystem.CombinePath(new[] { "Bvrs", "BvImages" });
        }
    }
}
