using System.Collections.Generic;
using System.Linq;
using System.Text;

using LibGit2Sharp;
using Quanotra.Tools.ImmutableStorage.Storage.GitTree;

using System.IO;

namespace Quanotra.Tools.ImmutableStorage.Storage
{
    /// <summary>
    /// Class to write data in a git repo
    /// </summary>
    class GitStorageWriter
    {
        /// <summary>
        /// The blob is written to the object database at once, even if the change is later
        /// cancelled; only the tree edit stays pending.
        /// </summary>
        public static TreeDefinition WriteFile(Repository repo, TreeDefinition td, GitTreeManager manager, string path, byte[] content)
        {
            // Create a git blob
            MemoryStream ms = new MemoryStream(content);
            var blob = repo.ObjectDatabase.CreateBlob(ms);

            // Add the entry to the tree
            manager.AddFile(path, blob.Id);
            // Mode is always NonExecutableFile, so any executable bit a file had before is not
            // kept.
            return td.Add(path, blob, Mode.NonExecutableFile);
        }

        /// <summary>
        /// Git trees have no empty directories, so a folder only exists while it holds at least one
        /// entry, here an empty .gitignore.
        /// </summary>
        public static TreeDefinition WriteFolder(
            Repository repo,
            TreeDefinition td,
            GitTreeManager manager,
            string path)
        {
            //git does not allow folder entry to be empty. To fix this, we must at
            // least add an entry in the forlder. The entry is an empty .gitignore
            var entryPath = Path.Combine(path, ".gitignore");

            // Create a git blob
            // The content is always empty
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(""));
            var blob = repo.ObjectDatabase.CreateBlob(ms);

            // Add the entry to the tree
            manager.AddFolder(path);
            manager.AddFile(entryPath, blob.Id);
            // The manager records the folder and its placeholder file, while the definition only
            // gains the placeholder file.
            return td.Add(entryPath, blob, Mode.NonExecutableFile);
        }

        /// <summary>
        /// Only the tree entry moves; the blob is reused as it is, so the content is not copied. An
        /// unknown oldPath fails when its blob id is looked up.
        /// </summary>
        public static TreeDefinition MoveFile(Repository repo, TreeDefinition td, GitTreeManager manager, string oldPath, string newPath)
        {
            // Get the blob associated to the moved file and create of copy
            var blob = repo.Lookup<Blob>(manager.GetBlodId(oldPath));

            //delete the entry
            manager.RemoveFile(oldPath);

            // Create an entry for the new path
            manager.AddFile(newPath, blob.Id);

            // Cancel previous add and adds new entry to new path
            return td.Remove(oldPath).Add(newPath, blob, Mode.NonExecutableFile);
        }

        public static TreeDefinition MoveFolder(Repository repo, TreeDefinition td, GitTreeManager manager, string oldPath, string newPath)
        {
            // The definition is rewritten leaf by leaf before the manager moves the folder,
            // because MoveEntry lists the sub-entries from the manager under the old path.
            td = MoveEntry(repo, td, manager, oldPath, newPath);

            //git does not allow empty folders, so we don't need to delete the entry.

            manager.MoveEntry(oldPath, newPath);

            return td;
        }

        /// <summary>
        /// Removing a file can leave its folder empty in the definition, and an empty folder
        /// disappears from the next commit tree.
        /// </summary>
        public static TreeDefinition DeleteFile(TreeDefinition td, GitTreeManager manager, string path)
        {
            manager.RemoveFile(path);
            return td.Remove(path);
        }

        public static TreeDefinition DeleteFolder(TreeDefinition td, GitTreeManager manager, string path)
        {
            // Leaves are removed through the manager's listing before the manager forgets the
            // folder, because that listing is needed first.
            td = DeleteEntry(td, manager, path);

            //git does not allow empty folders, so we don't need to delete the entry.

            manager.RemoveFolder(path);

            return td;
        }

        /// <summary>
        /// Recurses into branches and moves leaves one by one, always with NonExecutableFile mode.
        /// A folder placeholder such as .gitignore moves only if the manager lists it.
        /// </summary>
        private static TreeDefinition MoveEntry(Repository repo, TreeDefinition td, GitTreeManager manager, string oldPath, string newPath)
        {
            foreach (var subfile in manager.ListSubEntries(oldPath))
            {
                var oldSubfile = Path.Combine(oldPath, subfile.Name);
                var newSubFile = Path.Combine(newPath, subfile.Name);
                if (subfile is GitTreeLeaf)
                {
                    var blob = repo.Lookup<Blob>(manager.GetBlodId(oldSubfile));

                    td = td.Remove(oldSubfile).Add(newSubFile, blob, Mode.NonExecutableFile);

                }
                else if (subfile is GitTreeBranch)
                {
                    td = MoveEntry(repo, td, manager, oldSubfile, newSubFile);
                }
            }
            return td;
        }

        /// <summary>
        /// Removes only leaves the manager knows of; anything present only in the definition stays
        /// behind.
        /// </summary>
        private static TreeDefinition DeleteEntry(TreeDefinition td, GitTreeManager manager, string path)
        {
            foreach (var subfile in manager.ListSubEntries(path))
            {
                var subfilePath = Path.Combine(path, subfile.Name);
                if (subfile is GitTreeLeaf)
                {

                    td = td.Remove(subfilePath);

                }
                else if (subfile is GitTreeBranch)
                {
                    td = DeleteEntry(td, manager, subfilePath);
                }
            }
            return td;
        }
    }
}
