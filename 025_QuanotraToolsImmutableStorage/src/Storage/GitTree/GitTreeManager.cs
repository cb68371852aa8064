using System;
using System.Collections.Generic;
using System.Linq;
using LibGit2Sharp;
using Tree = LibGit2Sharp.Tree;
using System.Globalization;
using Quanotra.Tools.ImmutableStorage.Exceptions;

namespace Quanotra.Tools.ImmutableStorage.Storage.GitTree
{
    /// <summary>
    /// Keeps an in-memory mirror of a git tree, keyed by entry name at each level, so paths can be
    /// checked and resolved without reading the repository.
    /// </summary>
    internal class GitTreeManager
    {
        private GitTreeEntry Tree;

        /// <summary>
        /// Inits a new instance of the GitTreeManager class.
        /// </summary>
        public GitTreeManager()
        {
            // The root is an unnamed branch; an empty path list resolves to it.
            Tree = new GitTreeBranch(string.Empty);
        }

        /// <summary>
        /// Creates the specified repo and tree in the current tree manager.
        /// </summary>
        /// <param name="repo">The repo.</param>
        /// <param name="tree">The tree.</param>
        /// <exception cref="TreeException">
        /// Thrown when any error occurs (for example in cause of bad git tree format)
        /// </exception>
        public void Create(Repository repo, Tree tree)
        {
            try
            {
                // Fills the existing root, so calling Create twice on the same manager fails on
                // duplicate names and is reported as a TreeException.
                CreateEntries(repo, tree, Tree as GitTreeBranch);
            }
            catch (Exception ex)
            {
                throw new TreeException("Cannot create tree", ex);
            }
        }

        /// <summary>
        /// Adds the file to the tree.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="blobId">The file blob identifier.</param>
        /// <exception cref="TreeException">
        /// Thrown when any error occurs (for example in cause of inexistent parent folder)
        /// </exception>
        public void AddFile(string path, ObjectId blobId)
        {
            try
            {
                List<string> foldersPath = path.SplitIntoFolders();

                // Missing parent folders are created on the way, so adding "a/b/c.txt" to an empty
                // tree also creates "a" and "b".
                GitTreeBranch parentFolder = AddAndGetFolder(foldersPath.Parent(), Tree) as GitTreeBranch;
                string fileName = foldersPath.Element();

                // An existing name is overwritten, including a folder of that name, which drops
                // its whole subtree.
                if (parentFolder.Entries.ContainsKey(fileName))
                {
                    parentFolder.Entries[fileName] = new GitTreeLeaf(fileName, blobId);
                }
                else
                {
                    parentFolder.Entries.Add(fileName, new GitTreeLeaf(fileName, blobId));
                }
            }
            catch (Exception ex)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot add file. Path {0} is incorrect", path), ex);
            }
        }

        /// <summary>
        /// Removes the file from the tree.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <exception cref="TreeException">
        /// Thrown when any error occurs (for example in cause of inexistent file)
        /// </exception>
        public void RemoveFile(string path)
        {
            try
            {
                RemoveEntry(path);
            }
            catch (Exception ex)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot remove file. Path {0} does not exist", path), ex);
            }
        }

        /// <summary>
        /// Adds the folder in the tree.
        /// </summary>
        /// <param name="path">The folder path.</param>
        /// <exception cref="TreeException">
        /// Thrown when any error occurs (for example in cause of bad git tree format)
        /// </exception>
        public void AddFolder(string path)
        {
            try
            {
                AddAndGetFolder(path.SplitIntoFolders(), Tree);
            }
            catch (Exception ex)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot add folder. Path {0} is incorrect", path), ex);
            }
        }

        /// <summary>
        /// Removes the folder from the tree.
        /// </summary>
        /// <param name="path">The folder path.</param>
        /// <exception cref="TreeException">
        /// Thrown when any error occurs (for example in cause of inexistent folder)
        /// </exception>
        public void RemoveFolder(string path)
        {
            try
            {
                RemoveEntry(path);
            }
            catch (Exception ex)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot remove folder. Path {0} does not exist", path), ex);
            }
        }

        /// <summary>
        /// Move an entry.
        /// </summary>
        /// <param name="oldPath">Entry current path.</param>
        /// <param name="newPath">Entry new path.</param>
        /// <exception cref="TreeException">
        /// Thrown when any error occurs (for example in cause of inexistent file)
        /// </exception>
        public void MoveEntry(string oldPath, string newPath)
        {
            try
            {
                // The entry is fetched before removal because removing it is the only thing that
                // keeps a reference; a missing source gives null here and fails later inside the
                // try.
                GitTreeEntry entry = GetEntry(oldPath);

                // Removal happens before the insert so that moving an entry into its own parent
                // under the same name does not hit a duplicate key.
                RemoveEntry(oldPath);

                try
                {
                    GitTreeEntry newParent = AddAndGetFolder(newPath.SplitIntoFolders().Parent(), Tree);
                    // Rename gives the moved entry its new name; the key and the entry name must stay
                    // equal.
                    string entryName = newPath.SplitIntoFolders().Element();

                    // AddAndGetFolder returns an existing leaf unchanged when a path segment names a
                    // file, so the parent can be a file here.
                    if (newParent is GitTreeBranch)
                    {
                        (newParent as GitTreeBranch).Entries.Add(entryName, entry.Rename(entryName));
                    }
                    else
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Path {0} does not have a parent directory", newPath));
                    }
                }
                catch (Exception)
                {
                    // Put the entry back at its original place when it could not be inserted.
                    if (entry != null)
                    {
                        List<string> oldFolders = oldPath.SplitIntoFolders();
                        (GetEntry(oldFolders.Parent()) as GitTreeBranch).Entries[oldFolders.Element()] = entry.Rename(oldFolders.Element());
                    }

                    throw;
                }
            }
            catch (Exception ex)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot move entry from {0} to {1}", oldPath, newPath), ex);
            }
        }

        /// <summary>
        /// Determines whether the specified path exist in the tree.
        /// </summary>
        /// <param name="path">The folder path.</param>
        public bool EntryExists(string path)
        {
            // Does not tell files from folders, and an empty path always exists because it
            // resolves to the root.
            return GetEntry(path) != null;
        }

        /// <summary>
        /// Gets the BLOB identifier (for a file only).
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <exception cref="TreeException">
        /// Thrown when the specified path does not exist or designate a folder.
        /// </exception>
        public ObjectId GetBlodId(string path)
        {
            var entry = GetEntry(path);

            if (entry == null)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot find file. Path {0} does not exist", path));
            }

            try
            {
                // The cast yields null for a folder, so the failure is a NullReferenceException
                // caught below.
                return (entry as GitTreeLeaf).BlobId;
            }
            catch (Exception)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot get file. Path {0} seems to be a folder", path));
            }
        }

        /// <summary>
        /// Gets the sub elements for a folder.
        /// </summary>
        /// <param name="path">The folder path.</param>
        /// <exception cref="TreeException">
        /// Thrown when the specified path does not exist or designate a file.
        /// </exception>
        public IEnumerable<GitTreeEntry> ListSubEntries(string path)
        {
            var entry = GetEntry(path);

            if (entry == null)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot find folder. Path {0} does not exist", path));
            }

            try
            {
                // Copied into a list so callers do not enumerate the live dictionary while it
                // changes.
                return (entry as GitTreeBranch).Entries.Select(e => e.Value).ToList();
            }
            catch (Exception)
            {
                throw new TreeException(string.Format(CultureInfo.InvariantCulture, "Cannot list sub elements. Path {0} seems to be a file", path));
            }
        }

        private GitTreeEntry GetEntry(string path)
        {
            return GetEntry(path.SplitIntoFolders());
        }

        private void RemoveEntry(string path)
        {
            List<string> foldersPath = path.SplitIntoFolders();
            // A missing parent gives null, so the cast below throws and is turned into an
            // ArgumentException.
            var parentFolder = GetEntry(foldersPath.Parent());

            try
            {
                // Dictionary.Remove returns false for a missing name instead of throwing, so
                // removing an absent entry from an existing folder passes silently.
                (parentFolder as GitTreeBranch).Entries.Remove(foldersPath.Element());
            }
            catch (Exception)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Entry having path {0} does not exist", path));
            }
        }

        private GitTreeEntry GetEntry(List<string> folders)
        {
            if (folders.Count == 0)
            {
                return Tree;
            }

            // Paths are resolved one segment per call, for example ["a","b"] looks up "a" in the
            // root and then "b" inside it.
            return GetEntry(folders, Tree);
        }

        private GitTreeEntry GetEntry(List<string> folders, GitTreeEntry tree)
        {
            if (folders.Count == 1)
            {
                // If an intermediate segment is a file, the cast yields null and the lookup throws
                // rather than returning null.
                var branch = tree as GitTreeBranch;

                if (branch.Entries.ContainsKey(folders[0]))
                {
                        return branch.Entries[folders[0]];
                }
            }
            else if (folders.Count > 1)
            {
                var branch = tree as GitTreeBranch;

                if (branch.Entries.ContainsKey(folders[0]))
                {
                    return GetEntry(folders.Subfolder(), branch.Entries[folders[0]]);
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the path, creating each missing folder, and returns the entry at its end; an empty
        /// list returns the given tree.
        /// </summary>
        private GitTreeEntry AddAndGetFolder(List<string> folders, GitTreeEntry tree)
        {
            if (folders.Count == 1)
            {
                var branch = tree as GitTreeBranch;

                if (branch.Entries.ContainsKey(folders[0]))
                {
                    // An existing entry is returned even when it is a file, not a folder.
                    return branch.Entries[folders[0]];
                }
                else
                {
                    var newEntry = new GitTreeBranch(folders[0]);
                    branch.Entries.Add(folders[0], newEntry);

                    return newEntry;
                }
            }
            else if (folders.Count > 1)
            {
                var branch = tree as GitTreeBranch;

                if (branch.Entries.ContainsKey(folders[0]))
                {
                    return AddAndGetFolder(folders.Subfolder(), branch.Entries[folders[0]]);
                }
                else
                {
                    var newEntry = new GitTreeBranch(folders[0]);
                    branch.Entries.Add(folders[0], newEntry);

                    return AddAndGetFolder(folders.Subfolder(), newEntry);
                }
            }

            // Reached only for an empty segment list, meaning the target is the current tree
            // itself.
            return tree;
        }

        /// <summary>
        /// Recursively copies a git tree into the branch; entries with other modes, such as
        /// executables, symlinks or submodules, are skipped.
        /// </summary>
        private void CreateEntries(Repository repo, Tree tree, GitTreeBranch treeBranch)
        {
            foreach (TreeEntry treeEntry in tree)
            {
                if (treeEntry.Mode == Mode.Directory)
                {
                    // Each subtree is looked up from the repository because tree entries hold only
                    // the target id.
                    Tree subTree = repo.Lookup<Tree>(treeEntry.Target.Id);

                    var gitTreeBranch = new GitTreeBranch(treeEntry.Name);

                    treeBranch.Entries.Add(treeEntry.Name, gitTreeBranch);

                    CreateEntries(repo, subTree, gitTreeBranch);
                }
                else if (treeEntry.Mode == Mode.NonExecutableFile)
                {
                    treeBranch.Entries.Add(treeEntry.Name, new GitTreeLeaf(treeEntry.Name, treeEntry.Target.Id));
                }
            }
        }
    }
}
