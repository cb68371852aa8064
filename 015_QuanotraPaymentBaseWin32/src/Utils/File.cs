using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Base.Win32.Utils
{
    /// <summary>
    /// Representation of a file with its content in the Quanotra implementation.
    /// </summary>
    internal class File : IFile
    {
        /// <summary>
        /// Both values are stored as given, with no copy of the content array and no null check.
        /// </summary>
        public File(string fileName, byte[] content)
        {
            this.FileName = fileName;
            this.Content = content;
        }

        /// <summary>
        /// The name of the file.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// The content of the file.
        /// </summary>
        public byte[] Content { get; }
    }
}
