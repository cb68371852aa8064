/*
 * Seeds a new issuer's store from a shared default store when the user configuration asks for it.
 * TryCopyDefaultStore checks the flag and the paths, then DirectoryCopy copies the default tree
 * recursively. A single lazily created instance is reached through Instance.
 */
using System;
using System.IO;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Storage.Implementation.Store
{
  internal class StorageHacks
  {
    public static StorageHacks Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new StorageHacks ();
        }

        return instance;
      }
    }

    public void TryCopyDefaultStore(IUserConfig config)
    {
      // The copy runs only when HackPayload sets CopyDefaultStore to exactly "yes" and a custom
      // DataPath is set; otherwise nothing happens.
      if (config.HackPayload != null && config.HackPayload.ContainsKey ("CopyDefaultStore") && config.HackPayload["CopyDefaultStore"] == "yes" && !string.IsNullOrEmpty (config.DataPath))
      {
        try
        {
          var defaultStorePath = Path.Combine (Quanotra.Payment.Storage.Implementation.File.SystemPaths.GetCommonDataFolderPath (), "Issuers", "default", "Store");
          var issuerStorePath = Path.Combine (config.DataPath, "Issuers", config.Issuer, "Store");

          // An issuer store that already exists is never touched, so the copy happens at most once
          // per data path.
          if (Directory.Exists (defaultStorePath) && !Directory.Exists (issuerStorePath))
          {
            DirectoryCopy (defaultStorePath, issuerStorePath, true);
          }
        }
        catch (Exception ex)
        {
          // Any copy failure, including one that stops partway, is rethrown as
          // InvalidOperationException.
          throw new InvalidOperationException ("Could not copy the default store", ex);
        }
      }
    }

    private StorageHacks () { }

    private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
      var dir = new DirectoryInfo (sourceDirName);
      if (!dir.Exists)
      {
        throw new DirectoryNotFoundException (string.Format ("Source directory does not exist or could not be found: {0}", sourceDirName));
      }

      var dirs = dir.GetDirectories ();

      if (!Directory.Exists (destDirName))
      {
        Directory.CreateDirectory (destDirName);
      }

      var files = dir.GetFiles ();

      foreach (var file in files)
      {
        var targetPath = Path.Combine (destDirName, file.Name);
        // Overwrite is false, so a file already present at the target makes CopyTo throw.
        file.CopyTo (targetPath, false);
      }

      if (copySubDirs)
      {
        foreach (var subdir in dirs)
        {
          var targetPath = Path.Combine (destDirName, subdir.Name);
          DirectoryCopy (subdir.FullName, targetPath, copySubDirs);
        }
      }
    }

    private static StorageHacks instance;
  }
}
