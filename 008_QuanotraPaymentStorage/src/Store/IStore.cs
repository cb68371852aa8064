/*
 * Contract for a disposable store that holds files and folders by path and also handles a version
 * string and a password. Besides writing, removing and moving, it offers ApplyChanges, which takes
 * a message and returns a task, and CancelChanges. Name listings and single-file reads are
 * synchronous, while GetAllFiles yields files as an observable stream.
 */
namespace Quanotra.Payment.Storage.Store
{
    using Base.Config;
    using Base.Utils;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IStore : IDisposable
    {
        void WriteFile(IUserConfig config, string filePath, byte[] content);
        void RemoveFile(IUserConfig config, string filePath);
        void DeleteFolder(IUserConfig config, string folderPath);
        void MoveFile(IUserConfig config, string fileOldPath, string fileNewPath);
        void MoveFolder(IUserConfig config, string folderOldPath, string folderNewPath);
        IEnumerable<string> GetAllSubfoldersNames(IUserConfig config, string folderPath);
        IEnumerable<string> GetAllFilesNames(IUserConfig config, string folderPath);
        IFile GetFileContent(IUserConfig config, string filePath);
        IObservable<IFile> GetAllFiles(IUserConfig config, string folderPath);
        bool FileDoesExist(IUserConfig config, string filePath);
        bool FolderDoesExist(IUserConfig config, string folderPath);
        Task ApplyChanges(IUserConfig config, string message);
        void CancelChanges(IUserConfig config);
        /// <summary>
        /// TryInsertVersion reports its outcome as a bool, whereas CheckVersion and UpdateVersion
        /// return nothing.
        /// </summary>
        bool TryInsertVersion(IUserConfig config, string version);
        string GetVersion(IUserConfig config);
        void CheckVersion(IUserConfig config, string version);
        void UpdateVersion(IUserConfig config, string newVersion);
        void SetPassword(IUserConfig config, string newPassword);
        /// <summary>
        /// CheckPassword takes only the user configuration and no password argument, while
        /// SetPassword receives the new password explicitly.
        /// </summary>
        void CheckPassword(IUserConfig config);
    }
}
