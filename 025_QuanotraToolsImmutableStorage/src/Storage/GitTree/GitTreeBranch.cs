using System.Collections.Generic;

namespace Quanotra.Tools.ImmutableStorage.Storage.GitTree
{
    /// <summary>
    /// Represents a branch in a git tree structure
    /// </summary>
    class GitTreeBranch : GitTreeEntry
    {
        /// <summary>
        /// Gets the list of entries in the branch
        /// </summary>
        public Dictionary<string, GitTreeEntry> Entries { get; }

        /// <summary>
        /// Instantiate a new tree structure representing a tree branch
        /// </summary>
        /// <param name="name">
        /// The name of the branch. In a git tree, it corresponds to the osbjet name
        /// </param>
        public GitTreeBranch(string name) : base(name, GitTreeEntryTypes.Branch)
        {
            // Keyed by the child's name, so one branch cannot hold two entries with the same name.
            this.Entries = new Dictionary<string, GitTreeEntry>();
        }

        // <see cref="GitTreeEntry.Rename">
        public override GitTreeEntry Rename(string newName)
        {
            // The copy is shallow: child entries are shared between the old and the new branch, so
            // changes made through child entries reach both.
            GitTreeBranch newBranch = new GitTreeBranch(newName);

            foreach (KeyValuePair<string, GitTreeEntry> entry in this.Entries)
            {
                // Add cannot meet a duplicate key here, since the source dictionary already has
                // unique keys.
                newBranch.Entries.Add(entry.Key,entry.Value);
            }

            return newBranch;

        }
    }
}
