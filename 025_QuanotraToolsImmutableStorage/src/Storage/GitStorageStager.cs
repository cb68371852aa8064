/*
 * Keeps the uncommitted state of a storage in two parallel structures: a LibGit2Sharp
 * TreeDefinition, which Commit turns into a git tree, and a GitTreeManager, which serves lookups
 * and listings. Each mutating method hands both, with the repository, to GitStorageWriter and
 * wraps any failure in InvalidOperationException, with the path prefixed by a dot and the
 * separator. CancelChanges, which Init also uses, replaces both structures with fresh ones built
 * from HEAD, so Init must run before any other member.
 */
using LibGit2Sharp;
using System;
using System.IO;
using System.Text;
using Quanotra.Tools.ImmutableStorage.Storage.GitTree;

namespace Quanotra.Tools.ImmutableStorage.Storage
{
    class GitStorageStager
    {
        /// <summary>
        /// Rebuilt by every CancelChanges; the writer updates it together with TreeDefinition, and
        /// reads rely on the two matching.
        /// </summary>
        private GitTreeManager TreeManager;

        /// <summary>
        /// Staged definition that Commit writes as a tree; null until Init.
        /// </summary>
        private TreeDefinition TreeDefinition;

        public GitStorageStager()
        {
        }

        public void Init(Repository repo)
        {
            this.CancelChanges(repo);
        }

        public TreeDefinition CreateFile(Repository repo, string filePath)
        {
            try
            {
                // A new file gets an empty blob and goes through the same writer call as
                // WriteFile.
                return GitStorageWriter.WriteFile(repo, this.TreeDefinition, this.TreeManager, filePath, Encoding.UTF8.GetBytes(""));
            }
            catch (System.Exception ex)
            {
                // These InvalidOperationExceptions reach the caller directly, because GitStorage
                // does not catch them for mutating operations.
                throw new System.InvalidOperationException("Could not create the file located at ." + Path.DirectorySeparatorChar + filePath, ex);
            }
        }

        public TreeDefinition DeleteFile(Repository repo, string filePath)
        {
            try
            {
                return GitStorageWriter.DeleteFile(this.TreeDefinition, this.TreeManager, filePath);
            }
            catch (System.Exception ex)
            {
                throw new System.InvalidOperationException("Could not delete the file located at ." + Path.DirectorySeparatorChar + filePath, ex);
            }
        }

        public TreeDefinition MoveFile(Repository repo, string oldFilePath, string newFilePath)
        {
            try
            {
                return GitStorageWriter.MoveFile(repo, this.TreeDefinition, this.TreeManager, oldFilePath, newFilePath);
            }
            catch (System.Exception ex)
            {
                // Only the old path is named in the message.
                throw new System.InvalidOperationException("Could not move the file located at ." + Path.DirectorySeparatorChar + oldFilePath, ex);
            }
        }

        public TreeDefinition WriteFile(Repository repo, string filePath, byte[] content)
        {
            try
            {
                return GitStorageWriter.WriteFile(repo, this.TreeDefinition, this.TreeManager, filePath, content);
            }
            catch (System.Exception ex)
            {
                throw new System.InvalidOperationException("Could not write to the file located at ." + Path.DirectorySeparatorChar + filePath, ex);
            }
        }

        public TreeDefinition CreateFolder(Repository repo, string folderPath)
        {
            try
            {
                return GitStorageWriter.WriteFolder(repo, this.TreeDefinition, this.TreeManager, folderPath);
            }
            catch (System.Exception ex)
            {
                throw new System.InvalidOperationException("Could not create the folder located at ." + Path.DirectorySeparatorChar + folderPath, ex);
            }
        }

        public TreeDefinition MoveFolder(Repository repo, string oldFolderPath, string newFolderPath)
        {
            try
            {
                return GitStorageWriter.MoveFolder(repo, this.TreeDefinition, this.TreeManager, oldFolderPath, newFolderPath);
            }
            catch (System.Exception ex)
            {
                throw new System.InvalidOperationException("Could not move the folder located at ." + Path.DirectorySeparatorChar + oldFolderPath, ex);
            }
        }

        public TreeDefinition DeleteFolder(Repository repo, string folderPath)
        {
            try
            {
                return GitStorageWriter.DeleteFolder(this.TreeDefinition, this.TreeManager, folderPath);
            }
            catch (System.Exception ex)
            {
                throw new System.InvalidOperationException("Could not delete the folder located at ." + Path.DirectorySeparatorChar + folderPath, ex);
            }
        }

        public void CancelChanges(Repository repo)
        {
            // Get the old repo definition
            this.TreeDefinition = this.GetOldTreeDefinition(repo);

            // Create the new tree manager
            this.TreeManager = new GitTreeManager();
            // CreateTree stores the definition as a tree object in the database, so the manager
            // can be built from an actual Tree; with no commits this is the empty tree.
            this.TreeManager.Create(repo, repo.ObjectDatabase.CreateTree(this.TreeDefinition));
        }

        public GitTreeManager GetTreeManager()
        {
            return this.TreeManager;
        }
        public TreeDefinition GetTreeDefinition()
        {
            return this.TreeDefinition;
        }

        private TreeDefinition GetOldTreeDefinition(Repository repo)
        {
            // Tip is null only while the repository has no commit, which is the state right after
            // Init on a new folder.
            if (repo.Head.Tip != null)
            {
                return TreeDefinition.From(repo.Head.Tip.Tree);
            }
            else
            {
                return new TreeDefinition();
            }
        }
    }
}
