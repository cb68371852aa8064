/*
 * Writes text, lines or bytes to files addressed the same way as the reader, encoding text as
 * UTF-8. Every write first asks IFileSystem.CreateFile to make the file and its parent folders. It
 * then resolves the path with SystemPaths, logs and writes, and I/O errors come back as
 * FileOperationException. The lines overload joins its input and delegates to the string overload,
 * and the Async variants wrap the synchronous ones in Task.Run.
 */
using System;
using System.Collections.Generic;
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
  internal class FileWriter : IFileWriter
  {
    public void Write(IUserConfig config, string path, IEnumerable<string> lines, bool append = false)
    {
      // Lines are joined with Environment.NewLine and no trailing newline, so appending ["a"] and
      // then ["b"] leaves "ab" in the file.
      this.Write (config, path, string.Join (Environment.NewLine, lines), append);
    }

    public void Write(IUserConfig config, string path, string content, bool append = false)
    {
      // Try to create the file first if it does not exist
      InterfaceProvider.Provide<IFileSystem> ().CreateFile (config, path);

      var realPath = SystemPaths.GetRealPath (config, path);

      try
      {
        InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Writing to file located at {0}", realPath));

        // With append false the whole content is replaced; with true the text is added at the end.
        if (append)
        {
          System.IO.File.AppendAllText (realPath, content, Encoding.UTF8);
        }
        else
        {
          System.IO.File.WriteAllText (realPath, content, Encoding.UTF8);
        }
      }
      catch (Exception ex)
      {
          throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot write in the file located at {0}", realPath), ex);
      }
    }

    public void Write(IUserConfig config, string path, byte[] content)
    {
      // Try to create the file first if it does not exist
      InterfaceProvider.Provide<IFileSystem> ().CreateFile (config, path);

      var realPath = SystemPaths.GetRealPath (config, path);

      try
      {
        InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::File - Writing to file located at {0}", realPath));
        // Byte writes replace the whole file; this overload has no append form.
        System.IO.File.WriteAllBytes (realPath, content);
      }
      catch (Exception ex)
      {
          throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot write in the file located at {0}", realPath), ex);
      }
    }

    #region "IFileWriter Implementation"

    public Task WriteAsync(IUserConfig config, string path, IEnumerable<string> lines, bool append = false)
    {
      var task = Task.Run (() => this.Write (config, path, lines, append));
      task.ConfigureAwait (false);
      return task;
    }

    public Task WriteAsync(IUserConfig config, string path, string content, bool append = false)
    {
      var task = Task.Run (() => this.Write (config, path, content, append));
      task.ConfigureAwait (false);
      return task;
    }

    public Task WriteAsync(IUserConfig config, string path, byte[] content)
    {
      var task = Task.Run (() => this.Write (config, path, content));
      task.ConfigureAwait (false);
      return task;
    }

    #endregion
  }
}
