/*
 * Maps storage paths onto the local disk. GetRealPath places relative paths under
 * <base>/Issuers/<issuer>, where the base is the configured data path or the common data folder
 * chosen for the operating system. The other helpers forward to System.IO.Path.
 */
using System;
using System.Globalization;
using System.IO;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Storage.Exceptions;

namespace Quanotra.Payment.Storage.Implementation.File
{
  internal class SystemPaths
  {
    public static string CombinePath(params string[] paths)
    {
      return Path.Combine (paths);
    }

    public static string GetDirectoryName(string path)
    {
      return Path.GetDirectoryName (path);
    }

    public static string GetFileName(string path)
    {
      return Path.GetFileName (path);
    }

    public static string GetRealPath(IUserConfig config, string elementPath)
    {
      // Rooted paths bypass the issuer layout and are returned unchanged.
      if (Path.IsPathRooted (elementPath))
      {
        return elementPath;
      }

      try
      {
        // With DataPath "/data", issuer "abc" and "Store/a.json", this gives
        // "/data/Issuers/abc/Store/a.json"; a null element path gives the issuer folder itself.
        var path = !string.IsNullOrEmpty (config.DataPath) ? config.DataPath : GetCommonDataFolderPath ();
        return elementPath == null ? Path.Combine (path, "Issuers", config.Issuer) : Path.Combine (path, "Issuers", config.Issuer, elementPath);
      }
      catch (Exception ex)
      {
        // Errors such as a null issuer or an unsupported operating system surface here as
        // FileOperationException.
        throw new FileOperationException (string.Format (CultureInfo.InvariantCulture, "Cannot get the real path. The given path is {0}", elementPath), ex);
      }
    }

    public static string GetCommonDataFolderPath()
    {
      IPlatform platform = InterfaceProvider.Provide<IPlatform> ();
      string rootPath    = "";

      if (platform.IsRunningOnWindows ())
      {
        rootPath = Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData);
      }
      else if (platform.IsRunningOnLinux() || platform.IsRunningOnMacOS())
      {
        // On Linux and macOS the common folder resolves to the same place as
        // GetUserDataFolderPath.
        rootPath = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);
      }
      else
      {
        throw new SystemException ("Operating System not supported");
      }

      // Result ends in "Quanotra/Payment", the base under which "Issuers" sits.
      return Path.Combine (rootPath, "Quanotra", "Payment");
    }

    public static string GetUserDataFolderPath()
    {
      InterfaceProvider.Provide<IPlatform> ();

      // Users don't have the rights to write in Common Application Data on Windows
      return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "Quanotra", "Payment");
    }
  }
}
