namespace Quanotra.Tools.ImmutableStorage.Storage.GitTree
{
    /// <summary>
    /// A git tree entry could be Branch (a git tree) or a leaf (could be a blob for example).
    /// </summary>
    enum GitTreeEntryTypes
    {
        /// <summary>
        /// A folder, holding further entries.
        /// </summary>
        Branch,
        /// <summary>
        /// A file, referring to one blob.
        /// </summary>
        Leaf
    }
}
