/*
 * Contract for creating, deleting and probing files and folders, listing folder contents, and
 * building paths. Every file and folder operation takes the user configuration. Create and delete
 * come in synchronous and task-based pairs, while existence checks and listings are synchronous
 * only.
 */
namespace Quanotra.Payment.Storage.File
{
    using Base.Config;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IFileSystem
    {
        void CreateFile(IUserConfig config, string filePath);
        Task CreateFileAsync(IUserConfig config, string filePath);

        void DeleteFile(IUserConfig config, string filePath);
        Task DeleteFileAsync(IUserConfig config, string filePath);

        bool FileExists(IUserConfig config, string filePath);

        void CreateFolder(IUserConfig config, string folderPath);
        Task CreateFolderAsync(IUserConfig config, string folderPath);

        void DeleteFolder(IUserConfig config, string folderPath);
        Task DeleteFolderAsync(IUserConfig config, string folderPath);

        bool FolderExists(IUserConfig config, string folderPath);

        IEnumerable<string> GetSubfolders(IUserConfig config, string folderPath);
        /// <summary>
        /// The extension flag defaults to true when the caller leaves it out.
        /// </summary>
        IEnumerable<string> GetFiles(IUserConfig config, string folderPath, bool extension = true);
        /// <summary>
        /// These path helpers take no user configuration, unlike the file and folder operations
        /// above.
        /// </summary>
        string CombinePath(params string[] paths);
        string GetDirectoryName(string path);
        string GetCommonDataPath();
        string GetUserDataPath();
    }
}
