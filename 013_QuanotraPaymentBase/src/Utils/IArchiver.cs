using System.Collections.Generic;

namespace Quanotra.Payment.Base.Utils
{
    /// <summary>
    /// The IArchiver interface defines an object that can handle archives
    /// such as a ZipFile, an OpenDocument, etc.
    /// </summary>
    public interface IArchiver
    {
        /// <summary>
        /// Unarchives all the files (including all archived files and folders)
        /// and returns a collection of IFile to all the extracted files.
        /// </summary>
        IEnumerable<IFile> Unarchive(IFile archive);

        /// <summary>
        /// Extracts the files with the specified extensions and returns a
        /// collection of IFile to the extracted files (this will exclude
        /// all files which do not have a valid extension).
        /// </summary>
        IEnumerable<IFile> Extract(IFile archive, params string[] extensions);
    }
}
