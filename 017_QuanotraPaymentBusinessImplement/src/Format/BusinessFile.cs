/*
 * Pairs an IFile with the FileFormats value it was recognized as and an optional version string,
 * all set once by the constructor and read-only afterwards.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Format
{
  internal class BusinessFile
  {
    public BusinessFile(IFile file, FileFormats format, string version = "")
    {
      this.File = file;
      this.Format = format;
      this.Version = version;
    }

    public IFile File { get; }

    public FileFormats Format { get; }

    /// <summary>
    /// Holds an empty string when the caller gives no version.
    /// </summary>
    public string Version { get; }
  }
}
