using LibGit2Sharp;

namespace Quanotra.Tools.ImmutableStorage.Storage.GitTree
{


    /// <summary>
    /// Represents a leaf in a git tree structure
    /// </summary>
    class GitTreeLeaf : GitTreeEntry
    {
        /// <summary>
        /// Gets the object id of the git blob referenced by the tree structure 
        /// </summary>
        public ObjectId BlobId { get; }

        /// <summary>
        /// Instantiate a new tree structure representing a tree leaf
        /// </summary>
        /// <param name="name">
        /// The name of the leaf. In a git tree, it corresponds to the osbjet name
        /// </param>
        /// <param name="blobId">
        /// The blob object id referenced by the tree structure 
        /// </param>
        public GitTreeLeaf(string name, ObjectId blobId) : base(name, GitTreeEntryTypes.Leaf)
        {
            // The leaf only points to the blob; the content lives in the object database.
            this.BlobId = blobId;
        }

        // <see cref="GitTreeEntry.Rename">
        public override GitTreeEntry Rename(string newName)
        {

            // Returns a new leaf so the original entry is never mutated, and the blob stays
            // shared.
            return new GitTreeLeaf(newName, this.BlobId);


        }



    }
}
