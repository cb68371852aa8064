/*
 * Implements the storage interface over a bare git repository, keeping changes staged in memory
 * until a commit. Init creates or opens the repository and loads the staged tree from HEAD. Every
 * read, existence check and listing then goes through GitStorageStager's tree manager, so
 * uncommitted writes are already visible. Writes, moves and deletes are passed to the stager, and
 * Commit turns its tree definition into a commit and then resets the stager from HEAD. Each public
 * operation reaches CheckValid, directly or through another member, and each async method runs the
 * matching synchronous one on the thread pool.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using LibGit2Sharp;
using Quanotra.Tools.ImmutableStorage.Exceptions;

namespace Quanotra.Tools.ImmutableStorage.Storage
{
    /// <summary>
    /// Holds one open Repository per instance; the stager's state is shared by all members and is
    /// replaced wholesale by Commit and CancelChanges.
    /// </summary>
    class GitStorage : IImmutableStorage
    {

        /// <summary>
        /// Repository folder as given to the constructor; CheckValid re-tests it on every
        /// operation, so if the folder is deleted or stops being a repository after Init, calls
        /// fail with InvalidStoreException.
        /// </summary>
        protected readonly string Path;

        private readonly GitStorageStager Stager;

        /// <summary>
        /// Null until Init runs; CheckValid uses that null to reject any call made before Init.
        /// </summary>
        private Repository Repo;

        public GitStorage(string path)
        {
            this.Path = path;
            // The stager's tree fields are only filled by its Init, so nothing may use it before
            // this class's Init has run.
            this.Stager = new GitStorageStager();

            // Make sure that everything is configured in order for the native git loader to work
            PlatformHandler.Instance.HandlePlaftorm();
        }

        /// <summary>
        /// Creates the repository only when the folder is missing; an existing folder is opened as
        /// it is, so calling Init on a path that already holds a storage resumes from its HEAD.
        /// </summary>
        public void Init()
        {
            // Check if the folder exists.
            if (!Directory.Exists(this.Path))
            {
                // Any failure of the bare init is rethrown with the path in the message and the
                // cause as inner exception.
                try
                {
                    // Create a new bare git repo
                    Repository.Init(this.Path, true);
                }
                catch (Exception e)
                {
                    throw new ImmutableStorageException(
                        string.Format(CultureInfo.InvariantCulture, "Could not create the immutable storage at the path {0}", this.Path), e);
                }
            }

            this.Repo = new Repository(this.Path);

            // Loads the staged state from HEAD; on a fresh repository with no commit this is an
            // empty tree.
            this.Stager.Init(this.Repo);
        }


        public void Dispose()
        {
            // Dispose also runs the validity checks, so calling it before Init, or after the
            // folder stopped being a repository, throws instead of releasing the repository.
            this.CheckValid();
            this.Repo.Dispose();
        }


        #region File manipulation methods
        /// <see cref="IImmutableStorage.CreateFile">
        public void CreateFile(string filePath)
        {
            this.CheckValid();
            this.Stager.CreateFile(this.Repo, filePath);
        }

        /// <see cref="IImmutableStorage.MoveFile">
        public void MoveFile(string oldFilePath, string newFilePath)
        {
            this.CheckValid();
            this.Stager.MoveFile(this.Repo, oldFilePath, newFilePath);
        }
        /// <see cref="IImmutableStorage.DeleteFile">
        public void DeleteFile(string filePath)
        {
            this.CheckValid();
            this.Stager.DeleteFile(this.Repo, filePath);
        }
        /// <see cref="IImmutableStorage.FileExists">
        public bool FileExists(string filePath)
        {
            this.CheckValid();
            // Only a path whose entry has the non-executable file mode counts as a file.
            return this.ElementExists(filePath, Mode.NonExecutableFile);
        }
        #endregion

        #region Folder manipulation methods
        /// <see cref="IImmutableStorage.CreateFolder">
        public void CreateFolder(string folderPath)
        {
            this.CheckValid();
            this.Stager.CreateFolder(this.Repo, folderPath);
        }

        /// <see cref="IImmutableStorage.MoveFolder">
        public void MoveFolder(string oldFolderPath, string newFolderPath)
        {
            this.CheckValid();
            this.Stager.MoveFolder(this.Repo, oldFolderPath, newFolderPath);
        }

        /// <see cref="IImmutableStorage.DeleteFolder">
        public void DeleteFolder(string folderPath)
        {
            this.CheckValid();
            this.Stager.DeleteFolder(this.Repo, folderPath);
        }
        /// <see cref="IImmutableStorage.FolderExists">
        public bool FolderExists(string folderPath)
        {
            this.CheckValid();
            // Folders are told apart from files only by the entry mode in the staged tree
            // definition.
            return this.ElementExists(folderPath, Mode.Directory);
        }
        /// <see cref="IImmutableStorage.GetFolderFiles">
        public IEnumerable<string> GetFolderFiles(string folderPath)
        {
            this.CheckValid();

            try
            {
                // The reader returns a materialised list, so lookup failures happen here inside
                // the try and are rewrapped; for folderPath docs on Windows the message ends with
                // .\docs.
                return GitStorageReader.ReadFiles(this.Stager.GetTreeManager(), folderPath);
            }
            catch (System.Exception ex)
            {
                throw new ImmutableStorageException("Could not get the files in the folder located at ." + System.IO.Path.DirectorySeparatorChar + folderPath, ex);
            }
        }

        /// <see cref="IImmutableStorage.GetSubfolders">
        public IEnumerable<string> GetSubfolders(string folderPath)
        {
            this.CheckValid();

            try
            {
                // Same wrapping as GetFolderFiles, but only branch (folder) entries are kept.
                return GitStorageReader.ReadSubfolders(this.Stager.GetTreeManager(), folderPath);
            }
            catch (System.Exception ex)
            {
                throw new ImmutableStorageException("Could not get the subfolders in the folder located at ." + System.IO.Path.DirectorySeparatorChar + folderPath, ex);
            }
        }
        #endregion

        #region Transactional mechanism
        /// <see cref="IImmutableStorage.Commit">
        public void Commit(string message)
        {
            this.CheckValid();

            try
            {
                // The commit captures everything staged since the last Commit or CancelChanges,
                // including staged moves and deletes.
                var td = this.Stager.GetTreeDefinition();
                // A fixed name and address serve as both author and committer, with local time as
                // the timestamp.
                var author = new Signature("ImmutableStorage", "@immutablestorage.example", DateTime.Now);
                // CreateTree writes the staged definition as a tree object; the final true asks
                // LibGit2Sharp to normalise the message's whitespace.
                var commit = this.Repo.ObjectDatabase.CreateCommit(
                    author,
                    author,
                    message,
                    this.Repo.ObjectDatabase.CreateTree(td),
                    this.GetParentCommit(this.Repo),
                    true);

                // Update the HEAD refrence to the new commit.
                this.Repo.Refs.UpdateTarget(this.Repo.Refs.Head, commit.Id);

            }
            catch (System.Exception ex)
            {
                // Any failure, including a failed HEAD update, surfaces as
                // ImmutableStorageException.
                throw new ImmutableStorageException("Could not commit", ex);
            }
            finally
            {
                // Runs whether or not the commit succeeded: after success it reloads the staged
                // state from the new HEAD, after failure it discards the staged changes.
                this.Stager.CancelChanges(this.Repo);
            }
        }


        /// <see cref="IImmutableStorage.CancelChanges">
        public void CancelChanges()
        {
            this.CheckValid();

            // Discards staged changes by rebuilding the stager from the current HEAD commit.
            this.Stager.CancelChanges(this.Repo);
        }
        #endregion

        #region Asynchronous methods
        /// <see cref="IImmutableStorage.FileExistsAsync">
        public Task<bool> FileExistsAsync(string filePath)
        {
            // Runs the synchronous check on a thread-pool thread; exceptions from it, including
            // CheckValid's, surface when the returned task is awaited.
            var task = Task.Run(() => this.FileExists(filePath));
            task.ConfigureAwait(false);
            return task;
        }

        /// <see cref="IImmutableStorage.FolderExistsAsync">
        public Task<bool> FolderExistsAsync(string folderPath)
        {
            var task = Task.Run(() => this.FolderExists(folderPath));
            task.ConfigureAwait(false);
            return task;
        }

        /// <see cref="IImmutableStorage.GetFolderFilesAsync">
        public Task<IEnumerable<string>> GetFolderFilesAsync(string folderPath)
        {
            var task = Task.Run(() => this.GetFolderFiles(folderPath));
            task.ConfigureAwait(false);
            return task;
        }

        /// <see cref="IImmutableStorage.GetSubfoldersAsync">
        public Task<IEnumerable<string>> GetSubfoldersAsync(string folderPath)
        {

            var task = Task.Run(() => this.GetSubfolders(folderPath));
            task.ConfigureAwait(false);
            return task;
        }
        /// <see cref="IImmutableStorage.CommitAsync">
        public Task CommitAsync(string message)
        {

            var task = Task.Run(() => this.Commit(message));
            task.ConfigureAwait(false);
            return task;
        }
        #endregion

        #region Read methods
        /// <see cref="IImmutableStorage.ReadBytes">
        public byte[] ReadBytes(string filePath)
        {
            this.CheckValid();

            try
            {
                // Resolves the blob id through the stager's tree manager, so a file written but
                // not yet committed is readable, because its blob is already stored in the object
                // database.
                return GitStorageReader.ReadBytes(this.Repo, this.Stager.GetTreeManager(), filePath);
            }
            catch (System.Exception ex)
            {
                throw new ImmutableStorageException("Could not read the file located at ." + System.IO.Path.DirectorySeparatorChar + filePath, ex);
            }
        }

        /// <see cref="IImmutableStorage.Read">
        public string Read(string filePath)
        {
            // Bytes are decoded as UTF-8, matching the encoding used by the string Write overload.
            return Encoding.UTF8.GetString(this.ReadBytes(filePath));
        }

        /// <see cref="IImmutableStorage.ReadLines">
        public string[] ReadLines(string filePath)
        {
            // Splits on the platform newline and keeps empty parts: on Linux the text a, newline,
            // b, newline gives three elements, a, b and an empty string; text using the other
            // platform's line endings is not split at those endings.
            return this.Read(filePath).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        /// <see cref="IImmutableStorage.ReadAsync">
        public Task<string> ReadAsync(string filePath)
        {
            var task = Task.Run(() => this.Read(filePath));
            task.ConfigureAwait(false);
            return task;
        }

        /// <see cref="IImmutableStorage.ReadLinesAsync">
        public Task<string[]> ReadLinesAsync(string filePath)
        {
            var task = Task.Run(() => this.ReadLines(filePath));
            task.ConfigureAwait(false);
            return task;
        }

        /// <see cref="IImmutableStorage.ReadBytesAsync">
        public Task<byte[]> ReadBytesAsync(string filePath)
        {
            var task = Task.Run(() => this.ReadBytes(filePath));
            task.ConfigureAwait(false);
            return task;
        }
        #endregion

        #region Write methods
        /// <see cref="IImmutableStorage.Write">
        public void Write(string filePath, byte[] content)
        {
            this.CheckValid();

            // Only stages the content: history changes on the next Commit, while reads see the new
            // content at once.
            this.Stager.WriteFile(this.Repo, filePath, content);
        }

        /// <see cref="IImmutableStorage.Write">
        public void Write(string filePath, IEnumerable<string> lines)
        {
            // Lines are joined with the platform newline, so ReadLines on the same platform
            // returns the same lines, provided none of them contains a newline.
            this.Write(filePath, string.Join(Environment.NewLine, lines));
        }

        /// <see cref="IImmutableStorage.Write">
        public void Write(string filePath, string content)
        {
            // Encodes as UTF-8 and goes through the byte overload, which performs the validity
            // check.
            this.Write(filePath, Encoding.UTF8.GetBytes(content));
        }
        #endregion

        /// <summary>
        /// Check if a give path leads to a file or a folder
        /// </summary>
        /// <param name="path">
        /// The path to the element
        /// </param>
        /// <param name="elementMode">
        /// The mode of the element. 
        /// It can be one of the following:
        ///    - Directory
        ///    - NonExecutableFile
        /// </param>
        /// <returns>
        /// true if the path leads to an element of the given mode.
        /// false otherwise
        /// </returns>
        private bool ElementExists(string path, Mode elementMode)
        {
            try
            {

                // The tree manager is asked first, and the tree definition is indexed to read the
                // entry's mode only when the manager knows the path.
                if (!this.Stager.GetTreeManager().EntryExists(path))
                {
                    return false;
                }
                var entry = this.Stager.GetTreeDefinition()[path];
                // A path that exists with the other mode returns false, so FileExists on a folder
                // path is false, and FolderExists on a file path is false.
                return entry != null && entry.Mode == elementMode;
            }
            catch (System.Exception ex)
            {
                throw new ImmutableStorageException("Problem during the searching of the element located at ." + System.IO.Path.DirectorySeparatorChar + path, ex);
            }
        }

        /// <summary>
        /// Make sure that GitStorage is valid
        /// </summary>
        private void CheckValid()
        {
            // Check if Init has been called
            if (this.Repo == null)
            {
                throw new InvalidStoreException("The Immutable Store has not been initialized. Please call the Init method before any operation");
            }
            // Check that the repo path is valid
            if (!Repository.IsValid(this.Path))
            {
                // The folder is re-checked on every call, which also catches a storage removed
                // through the factory after Init.
                throw new InvalidStoreException(string.Format(
                    CultureInfo.InvariantCulture,
                    "The path does not lead to a valid immutable storage. Please manually erase the storage and create it again. The given path is: {0}",
                    this.Path));
            }
        }

        /// <summary>
        /// Parents for the next commit: the first commit yielded by the repository's commit query
        /// becomes the only parent, or, when the loop finds none, the empty commit collection
        /// itself is returned, so the first commit of a new repository has no parent.
        /// </summary>
        private IEnumerable<Commit> GetParentCommit(Repository repo)
        {
            foreach (var c in repo.Commits)
            {
                return new List<Commit>() { c };
            }
            return this.Repo.Commits;
        }
    }
}
