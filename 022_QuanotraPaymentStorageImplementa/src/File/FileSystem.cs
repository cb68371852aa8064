/*
 * Implements file and folder operations on paths resolved by SystemPaths.GetRealPath, so callers
 * pass issuer-relative paths and get results under the issuer's data folder. The create and delete
 * methods first call the matching exists check, which logs the resolved path, and return quietly
 * when the target is already present or already absent. Other failures are wrapped in
 * FileOperationException. The listing methods return bare names, and an empty list for a missing
 * folder. The Async variants run the synchronous methods through Task.Run, and the remaining
 * members forward to SystemPaths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Storage.Implementation.File
{
  internal class FileSystem : IFileSystem
  {
    /// <summary>
    /// Construction makes sure the common and per-user data folders exist; a failure here throws
    /// the raw I/O exception rather than FileOperationException.
    /// </summary>
    public FileSystem()
    {
      // Create if not exists
      if (!Directory.Exists (SystemPaths.GetCommonDataFolderPath ()))
      {
        Directory.CreateDirectory (SystemPaths.GetCommonDataFolderPath ());
      }

      // Create if not exists
      if (!Directory.Exists (SystemPaths.GetUserDataFolderPath ()))
      {
        Directory.CreateDirectory (SystemPaths.GetUserDataFolderPath ());
      }
    }

    #region "IFileSystem Implementation"

    public void CreateFile(IUserConfig config, string filePath)
    {
      // An existing file is left untouched, so its content is kept.
      if (!this.FileExists (config, filePath))
      {
        var realPath = SystemPaths.GetRealPath (config, filePath);

        try
        {
          InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Creating file located at {0}", realPath));
          // Parent folders are created first because File.Create fails when the directory is
          // missing; for "Store/a.json" this creates Issuers/<issuer>/Store.
          Directory.CreateDirectory (Path.GetDirectoryName (realPath));
          // Close releases the handle at once so that a following write can open the file.
          System.IO.File.Create (realPath).Close ();
        }
        catch (Exception ex)
        {
          throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot create the file located at \"{0}\"", realPath), ex);
        }
      }
    }

    /// <summary>
    /// The returned task faults with the same FileOperationException the synchronous call would
    /// throw.
    /// </summary>
    public Task CreateFileAsync(IUserConfig config, string filePath)
    {
      var task = Task.Run (() => this.CreateFile (config, filePath));
      task.ConfigureAwait (false);
      return task;
    }

    public void DeleteFile(IUserConfig config, string filePath)
    {
      // A missing file is not an error; the call simply returns.
      if (this.FileExists (config, filePath))
      {
        var realPath = SystemPaths.GetRealPath (config, filePath);

        try
        {
          InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Deleting file located at {0}", realPath));
          System.IO.File.Delete (realPath);
        }
        catch (Exception ex)
        {
          throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot delete the file located at \"{0}\"", realPath), ex);
        }
      }
    }

    public Task DeleteFileAsync(IUserConfig config, string filePath)
    {
      var task = Task.Run (() => this.DeleteFile (config, filePath));
      task.ConfigureAwait (false);
      return task;
    }

    public bool FileExists(IUserConfig config, string filePath)
    {
      string realPath = SystemPaths.GetRealPath (config, filePath);

      // This logging runs on every check, including the checks made inside CreateFile, DeleteFile,
      // CreateFolder and DeleteFolder.
      InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Checking if file exists at {0}", realPath));

      return System.IO.File.Exists (realPath);
    }

    public void CreateFolder(IUserConfig config, string folderPath)
    {
      if (!this.FolderExists (config, folderPath))
      {
        var realPath = SystemPaths.GetRealPath (config, folderPath);

        try
        {
          InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Creating directory located at {0}", realPath));
          // CreateDirectory builds every missing level of the path.
          Directory.CreateDirectory (realPath);
        }
        catch (Exception ex)
        {
          throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot create the folder located at {0}", realPath), ex);
        }
      }
    }

    public Task CreateFolderAsync(IUserConfig config, string folderPath)
    {
      var task = Task.Run (() => this.CreateFolder (config, folderPath));
      task.ConfigureAwait (false);
      return task;
    }

    public void DeleteFolder(IUserConfig config, string folderPath)
    {
      // As with DeleteFile, a folder that is already absent is skipped without error.
      if (this.FolderExists (config, folderPath))
      {
        var realPath = SystemPaths.GetRealPath (config, folderPath);

        try
        {
          InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Deleting directory located at {0}", realPath));
          // The delete is recursive, so all files and subfolders under the folder are removed too.
          Directory.Delete (realPath, true);
        }
        catch (Exception ex)
        {
          throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot delete the folder located at {0}", realPath), ex);
        }
      }
    }

    public Task DeleteFolderAsync(IUserConfig config, string folderPath)
    {
      var task = Task.Run (() => this.DeleteFolder (config, folderPath));
      task.ConfigureAwait (false);
      return task;
    }

    public bool FolderExists(IUserConfig config, string folderPath)
    {
      var realPath = SystemPaths.GetRealPath (config, folderPath);

      InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Checking if directory exists at {0}", realPath));

      return Directory.Exists (realPath);
    }

    public IEnumerable<string> GetSubfolders(IUserConfig config, string folderPath)
    {
      // Only folder names are returned, not full paths; enumeration is lazy, so the folder is read
      // when the caller iterates the result.
      return this.FolderExists (config, folderPath) ? Directory.EnumerateDirectories (SystemPaths.GetRealPath (config, folderPath)).Select (folder => new DirectoryInfo (folder).Name) : new List<string> ();
    }

    public IEnumerable<string> GetFiles(IUserConfig config, string folderPath, bool extension = true)
    {
      // With extension false, "a.json" comes back as "a", and two files that differ only by
      // extension give the same name twice.
      return this.FolderExists (config, folderPath) ? Directory.EnumerateFiles (SystemPaths.GetRealPath (config, folderPath)).Select (file => extension ? new FileInfo (file).Name : Path.GetFileNameWithoutExtension (file)) : new List<string> ();
    }

    public string CombinePath(params string[] paths)
    {
      return SystemPaths.CombinePath (paths);
    }

    public string GetDirectoryName(string path)
    {
      return SystemPaths.GetDirectoryName (path);
    }

    public string GetCommonDataPath()
    {
      return SystemPaths.GetCommonDataFolderPath ();
    }

    public string GetUserDataPath()
    {
      return SystemPaths.GetUserDataFolderPath ();
    }

    #endregion
  }
}
