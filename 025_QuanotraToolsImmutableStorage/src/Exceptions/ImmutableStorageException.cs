using System;

namespace Quanotra.Tools.ImmutableStorage.Exceptions
{
    /// <summary>
    /// This exception metas a problem in git repo.
    /// </summary>
    public class InvalidStoreException : Exception
    {
        /// <summary>
        /// Signals a problem with the git repository itself.
        /// </summary>
        public InvalidStoreException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// This exception metas a path problem (inexistent path, bad path format, ...).
    /// </summary>
    public class StoragePathException : Exception
    {
        /// <summary>
        /// Signals a bad or missing storage path.
        /// </summary>
        public StoragePathException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// This exception metas a problem in tree management.
    /// </summary>
    public class TreeException : Exception
    {
        /// <summary>
        /// Signals a failure in the in-memory tree; tree operations wrap any inner error in it.
        /// </summary>
        public TreeException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// This exception covers thoses which are not identified as InvalidStoreException, StoragePathException or TreeException.
    /// </summary>
    public class ImmutableStorageException : Exception
    {
        /// <summary>
        /// Covers failures that fit none of the other storage exceptions.
        /// </summary>
        public ImmutableStorageException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
