namespace Quanotra.Tools.ImmutableStorage.Storage.GitTree
{
    /// <summary>
    /// Represents an entry in a git tree structure
    /// </summary>
    abstract class GitTreeEntry
    {
        /// <summary>
        /// Gets the name of the entry. Ie, the tree element or object name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the type of the entry. 
        /// </summary>
        public GitTreeEntryTypes Type { get; }

        /// <summary>
        /// Instantiate a new tree structure
        /// </summary>
        /// <param name="name">
        /// The name of the entry. In a git tree, it corresponds to the osbjet name
        /// </param>
        /// <param name="type">
        /// The type of the entry
        /// </param>
        public GitTreeEntry(string name, GitTreeEntryTypes type)
        {

            // Name and Type are fixed after construction; a rename always builds a new entry
            // through Rename.
            this.Name = name;
            this.Type = type;
        }

        /// <summary>
        /// Rename the tree structure
        /// </summary>
        /// <param name="newName">The new name of the tree structure</param>
        /// <returns>A new tree structure with the name changed</returns>
        public abstract GitTreeEntry Rename(string newName);
    }
}
