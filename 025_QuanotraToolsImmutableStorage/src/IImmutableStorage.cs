#region Using Directives

using System.Collections.Generic;
using System.Threading.Tasks;

#endregion

namespace Quanotra.Tools.ImmutableStorage
{
    /// <summary>
    /// Defines the methods for IImmutableStorage instances
    /// </summary>
    public interface IImmutableStorage : System.IDisposable
    {
        /// <summary>
        /// Initialize the root folder.
        /// </summary>
        void Init();

        /// <summary>
        /// Create a file at the specified path in the cache dictionnary.
        /// </summary>
        /// <param name="filePath">File path</param>
        void CreateFile(string filePath);

        /// <summary>
        /// Moves a file in the cache dictionnary.
        /// </summary>
        /// <param name="oldFilePath">Old file path.</param>
        /// <param name="newFilePath">New file path.</param>
        void MoveFile(string oldFilePath, string newFilePath);

        /// <summary>
        /// Deletes the file specified by its path in the cache dictionnary.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void DeleteFile(string filePath);

        /// <summary>
        /// Determines whether the specified file exists in the cache dictionnary.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        bool FileExists(string filePath);

        /// <summary>
        /// Determines asynchronously whether the specified file exists in the cache dictionnary.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        Task<bool> FileExistsAsync(string filePath);

        /// <summary>
        /// Create a folder at the specified path in the cache dictionnary.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        void CreateFolder(string folderPath);

        /// <summary>
        /// Moves a folder in the cache dictionnary.
        /// </summary>
        /// <param name="oldFolderPath">Old folder path.</param>
        /// <param name="newFolderPath">New folder path.</param>
        void MoveFolder(string oldFolderPath, string newFolderPath);

        /// <summary>
        /// Deletes the folder specified by its path in the cache dictionnary.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        void DeleteFolder(string folderPath);

        /// <summary>
        /// Determines whether the specified folder exists in the cache dictionnary.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        bool FolderExists(string folderPath);

        /// <summary>
        /// Asynchronously determines whether the specified folder exists in the cache dictionnary.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        Task<bool> FolderExistsAsync(string folderPath);

        /// <summary>
        /// Get all files (only files, not folders) existing within the specified folder.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        IEnumerable<string> GetFolderFiles(string folderPath);

        /// <summary>
        /// Asynchronously get all files (only files, not folders) existing within the specified folder.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        Task<IEnumerable<string>> GetFolderFilesAsync(string folderPath);

        /// <summary>
        /// Gets all subfolders in a specified folder.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        IEnumerable<string> GetSubfolders(string folderPath);

        /// <summary>
        /// Asynchronously gets all subfolders in a specified folder.
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        Task<IEnumerable<string>> GetSubfoldersAsync(string folderPath);

        /// <summary>
        /// Records current folders state in the repository.
        /// </summary>
        /// <param name="message">The message that describes the changes.</param>
        void Commit(string message);

        /// <summary>
        /// Asynchronously records current folders state in the repository.
        /// </summary>
        /// <param name="message">The message that describes the changes.</param>
        Task CommitAsync(string message);

        /// <summary>
        /// Cancel changes done since the last commit.
        /// </summary>
        void CancelChanges();

        /// <summary>
        /// Reads the stream content into a string.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The content of the file.</returns>
        string Read(string path);

        /// <summary>
        /// Asynchronously reads the stream content into a string.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The content of the file.</returns>
        Task<string> ReadAsync(string path);

        /// <summary>
        /// Reads the stream content into an array of lines.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The lines of the file.</returns>
        string[] ReadLines(string path);

        /// <summary>
        /// Asynchronously reads the stream content into an array of lines.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The lines of the file.</returns>
        Task<string[]> ReadLinesAsync(string path);

        /// <summary>
        /// Reads the stream content into a byte array.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The content of the file.</returns>
        byte[] ReadBytes(string path);

        /// <summary>
        /// Asynchronously reads the stream content into a byte array.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The content of the file.</returns>
        Task<byte[]> ReadBytesAsync(string path);

        /// <summary>
        /// Writes a collection of strings to a file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="lines">The lines to write.</param>
        void Write(string path, IEnumerable<string> lines);

        /// <summary>
        /// Writes a string into a file, creating the file if it does not already exist.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="content">The content to write.</param>
        void Write(string path, string content);

        /// <summary>
        /// Writes a byte array into a file, creating the file if it does not already exist.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="content">The content to write.</param>
        void Write(string path, byte[] content);
    }
}
