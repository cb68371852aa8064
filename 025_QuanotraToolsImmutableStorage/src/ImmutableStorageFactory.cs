using System;
using System.Globalization;
using System.IO;
using LibGit2Sharp;
using Quanotra.Tools.ImmutableStorage.Storage;
using Quanotra.Tools.ImmutableStorage.Exceptions;

namespace Quanotra.Tools.ImmutableStorage
{
    /// <summary>
    /// Factory to create a new instance of an immutable storage.
    /// The immutable storage is based on the git library.
    /// This means that all classical git operations will work on the folder.
    /// This also means that a memory recorded in the storage can be recalled.
    /// For example, it is possible to go back to all previous state
    /// simply by going to the correct git objects (commit ids)
    /// </summary>
    public class ImmutableStorageFactory
    {
        /// <summary>
        /// Create a immutable storage
        /// </summary>
        /// <param name="path">Path to the storage</param>
        /// <param name="archived">
        /// True if the folder must be compressed at the path of not.
        /// False if the folder must stay in its backing git repo
        /// By default, the storage is not archived
        /// </param>
        /// <returns>An object that you be able to mutate the immutable storage</returns>
        public static IImmutableStorage CreateStorage(string path, bool archived = false)
        {
            // Check that the path is valid
            CheckPath(path);

            // Check if the folder sould be zipped or not
            if (archived)
            {
                throw new NotImplementedException("The archiving mechanism is not yet available");
            }

            // Create a new storage
            return new GitStorage(path);
        }

        /// <summary>
        /// Remove a immutable storage
        /// </summary>
        /// <param name="path">Path to the storage</param>
        /// <param name="archived">
        /// True if the folder is compressed at the path.
        /// False if the folder stays in its backing git repo
        /// By default, the storage is not archived
        /// </param>
        public static void RemoveStorage(string path, bool archived = false)
        {
            // An archived storage is handed to its own removal path, which never touches the repo
            // folder below.
            if (archived)
            {
                DeleteArchivedFolder(path);
                return;
            }
            DeleteRepoFolder(path);
        }

        /// <summary>
        /// Deletes the tree by hand, children first, instead of a recursive Directory.Delete. Each
        /// file's attributes are reset before it is deleted, so read-only files in the repo folder
        /// do not stop the removal. A missing folder is a no-op.
        /// </summary>
        private static void DeleteRepoFolder(string directory)
        {
            if (Directory.Exists(directory))
            {
                foreach (var subFolder in Directory.EnumerateDirectories(directory))
                {
                    DeleteRepoFolder(subFolder);
                }

                foreach (var fileName in Directory.EnumerateFiles(directory))
                {
                    // Setting Attributes to Normal clears any read-only flag, without which
                    // FileInfo.Delete would fail on such a file.
                    var fileInfo = new FileInfo(fileName) { Attributes = FileAttributes.Normal };
                    fileInfo.Delete();
                }

                // Reached only after every file and subfolder is gone, because Directory.Delete
                // without recursion requires an empty folder.
                Directory.Delete(directory);
            }
        }

        private static void DeleteArchivedFolder(string directory)
        {
            throw new NotImplementedException("The archiving mechanism is not yet available");
        }

        /// <summary>
        /// Make sure that the path is valid
        /// </summary>
        /// <param name="path">
        /// The path that we want to check
        /// </param>
        private static void CheckPath(string path)
        {
            // Check that the syntax is valid
            try
            {
                // Only used for the exception it throws on malformed syntax; the returned full
                // path is discarded and the original path is kept.
                Path.GetFullPath(path);
            }
            catch (Exception e)
            {
                throw new StoragePathException("The path is invalid", e);
            }

            // Check if the path is rooted
            if (!Path.IsPathRooted(path))
            {
                // A relative path would be resolved against the current directory, so the storage
                // location could change between runs.
                throw new StoragePathException(
                    string.Format(CultureInfo.InvariantCulture, "The base path must be rooted. The given path is: {0}", path));
            }
        }
    }
}
