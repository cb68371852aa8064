/*
 * Reads files addressed by issuer-relative or rooted paths, returning text, lines or bytes. Each
 * read goes through GetRealPath, which resolves the path through SystemPaths, logs it and checks
 * existence through the IFileSystem from InterfaceProvider. A missing file therefore raises
 * FileOperationException before any read starts. I/O errors are wrapped in the same exception
 * type, and the Async variants run the synchronous methods on the thread pool.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Storage.Implementation.File
{
  internal class FileReader : IFileReader
  {
    public string Read(IUserConfig config, string path)
    {
      // Text is rebuilt from ReadLines, so line endings become Environment.NewLine and a final
      // newline is dropped: on Linux, a file holding "a\r\nb\n" reads as "a\nb".
      return string.Join (Environment.NewLine, this.ReadLines (config, path));
    }

    public string[] ReadLines(IUserConfig config, string path)
    {
      var realPath = this.GetRealPath (config, path);

      try
      {
        return System.IO.File.ReadAllLines (realPath, Encoding.UTF8);
      }
      catch (Exception ex)
      {
        throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot read the file located at {0}", realPath), ex);
      }
    }

    public byte[] ReadBytes(IUserConfig config, string path)
    {
      var realPath = this.GetRealPath (config, path);

      try
      {
        return System.IO.File.ReadAllBytes (realPath);
      }
      catch (Exception ex)
      {
        throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot read the file located at {0}", realPath), ex);
      }
    }

    public Task<string> ReadAsync(IUserConfig config, string path)
    {
      var task= Task.Run (() => this.Read (config, path));
      task.ConfigureAwait (false);
      return task;
    }

    public Task<string[]> ReadLinesAsync(IUserConfig config, string path)
    {
      var task = Task.Run (() => this.ReadLines (config, path));
      task.ConfigureAwait (false);
      return task;
    }

    public Task<byte[]> ReadBytesAsync(IUserConfig config, string path)
    {
      var task = Task.Run (() => this.ReadBytes (config, path));
      task.ConfigureAwait (false);
      return task;
    }

    private string GetRealPath(IUserConfig config, string path)
    {
      var realPath = SystemPaths.GetRealPath (config, path);

      InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Reading file located at {0}", realPath));

      // The unresolved path is passed here, which leaves resolution to the IFileSystem
      // implementation.
      if (!InterfaceProvider.Provide<IFileSystem> ().FileExists (config, path))
      {
        throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot find file located at {0}", realPath), null);
      }

      return realPath;
    }
  }
}
