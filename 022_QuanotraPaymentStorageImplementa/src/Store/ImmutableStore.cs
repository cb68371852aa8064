/*
 * Adapts an IImmutableStorage to the IStore contract. Each operation logs what it does for the
 * caller's config, checks existence where needed and rewraps ImmutableStorageException as
 * StoreException. The store password is kept as a single file inside the password folder, named
 * after the SHA-256 hash of the password, and CheckPassword compares the hash of the configured
 * password with that name. The store version lives in a .version file: TryInsertVersion and
 * UpdateVersion commit their own writes, while other changes are committed through ApplyChanges or
 * cancelled through CancelChanges. Dispose releases the underlying storage.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Crypto;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Implementation.File;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Storage.Store;
using Quanotra.Tools.ImmutableStorage;
using Quanotra.Tools.ImmutableStorage.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Storage.Implementation.Store
{
	/// <summary>
	/// StoreFactory builds this around a storage on which Init has already been called.
	/// </summary>
	internal class ImmutableStore : IStore
	{
		private readonly IImmutableStorage Storage;
		private readonly IFileFactory FileFactory;
		private readonly ILogger Logger;

		public ImmutableStore(
			IImmutableStorage storage)
		{
			this.Storage = storage;
			// Both dependencies are resolved once at construction, so they must be registered in
			// InterfaceProvider before a store is created.
			this.FileFactory = InterfaceProvider.Provide<IFileFactory> ();
			this.Logger = InterfaceProvider.Provide<ILogger> ();
		}

		#region IStore

		public void SetPassword(IUserConfig config, string newPassword)
		{
			// Change only if the user wants to set another store password
			if (this.Storage.FolderExists ("password"))
			{
				// Removing the old folder leaves exactly one hash file, which CheckPassword
				// requires.
				this.Storage.DeleteFolder ("password");
			}
			
			var fileSystem = InterfaceProvider.Provide<IFileSystem> ();

			var hashEncoder = InterfaceProvider.Provide<IHashEncoder> ();
			// Only the hash is kept, as the file name; the file content is fixed text and plays no
			// part in the check.
			var hashPassword = hashEncoder.EncodeWithSha256 (newPassword);

			this.Storage.Write (fileSystem.CombinePath ("password", hashPassword), "This file represents the store password".ToUTF8Bytes ());
		}

		public void CheckPassword(IUserConfig config)
		{
			// Without a password folder the store is unprotected, and any config passes.
			if (this.Storage.FolderExists ("password"))
			{
				string hashPassword = "";

				try
				{
					// Single throws when the folder holds no file or several files; both cases are
					// reported as MultiplePasswords.
					hashPassword = this.Storage.GetFolderFiles ("password").Single ();
				}
				catch (Exception)
				{
					throw new StoreSecurityException ("Multiple passwords are defined", StoreSecurityException.Errors.MultiplePasswords);
				}

				var hashEncoder = InterfaceProvider.Provide<IHashEncoder> ();
				// A null config or null password is checked as the empty string, so it matches a
				// store whose password was set to the empty string.
				var inputPassword = config?.Password;
				if (inputPassword == null)
				{
					inputPassword = "";
				}
				if (hashEncoder.EncodeWithSha256 (inputPassword) != hashPassword)
				{
					throw new StoreSecurityException ("Password is incorrect", StoreSecurityException.Errors.IncorrectPassword);
				}
			}
		}

		public void WriteFile(IUserConfig config, string filePath, byte[] content)
		{
			var logger = InterfaceProvider.Provide<ILogger> ();
			logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Writing file located at {0}", filePath));
			
			try
			{
				this.Storage.Write (filePath, content);
			}
			catch (ImmutableStorageException ex)
			{
				throw new Exceptions.StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not write file located at {0}", filePath), ex);
			}
		}

		public void RemoveFile(IUserConfig config, string filePath)
		{
			var logger = InterfaceProvider.Provide<ILogger> ();
			logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Removing file located at {0}", filePath));
			
			// A missing file is reported as StoreException with no inner exception, before the
			// delete is attempted.
			if (!this.Storage.FileExists (filePath))
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "File located at {0} does not exist", filePath));
			}

			try
			{
				this.Storage.DeleteFile (filePath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not remove file located at {0}", filePath), ex);
			}
		}

		public void DeleteFolder(IUserConfig config, string folderPath)
		{
			var logger = InterfaceProvider.Provide<ILogger> ();
			logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Remove folder located at {0}", folderPath));
			
			try
			{
				// A folder that does not exist is treated as already deleted.
				if (this.Storage.FolderExists (folderPath))
				{
					this.Storage.DeleteFolder (folderPath);
				}
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not remove folder located at {0}", folderPath), ex);
			}
		}

		public void MoveFile(IUserConfig config, string fileOldPath, string fileNewPath)
		{
			var logger = InterfaceProvider.Provide<ILogger> ();
			logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Moving file located at {0} to {1}", fileOldPath, fileNewPath));
			
			// The source must exist and the target must not; each failed check throws before any
			// move is attempted.
			if (!this.Storage.FileExists (fileOldPath))
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "File located at {0} does not exist", fileOldPath));
			}
			if (this.Storage.FileExists (fileNewPath))
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "File located at {0} should not exist", fileNewPath));
			}
			
			try
			{
				this.Storage.MoveFile (fileOldPath, fileNewPath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not move file located at {0} to {1}", fileOldPath, fileNewPath), ex);
			}
		}

		public void MoveFolder(IUserConfig config, string folderOldPath, string folderNewPath)
		{
			var logger = InterfaceProvider.Provide<ILogger> ();
			logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Moving folder located at {0} to {1}", folderOldPath, folderNewPath));
			
			if (!this.Storage.FolderExists (folderOldPath))
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Folder located at {0} does not exist", folderOldPath));
			}
			if (this.Storage.FolderExists (folderNewPath))
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Folder located at {0} should not exist", folderNewPath));
			}

			try
			{
				this.Storage.MoveFolder (folderOldPath, folderNewPath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not move folder located at {0} to {1}", folderOldPath, folderNewPath), ex);
			}
		}

		public IEnumerable<string> GetAllFilesNames(IUserConfig config, string folderPath)
		{
			// Return empty object since a folder can be empty
			if (!this.Storage.FolderExists (folderPath))
			{
				// A missing folder gives the same result as an empty one, and no log line is
				// written in that case.
				return Empty;
			}

			try
			{
				this.Logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Retrieving file names in the folder located at {0}", folderPath));
				
				return this.Storage.GetFolderFiles (folderPath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not get the file names located at {0}", folderPath), ex);
			}
		}

		public IEnumerable<string> GetAllSubfoldersNames(IUserConfig config, string folderPath)
		{
			// Return empty object instead of throwing an exception since a folder can be empty
			// Or doesn't exist in the store -> ex. Customer doesn't have a Contract folder
			if (!this.Storage.FolderExists (folderPath))
			{
				// As in GetAllFilesNames, no log line is written for a missing folder.
				return Empty;
			}

			try
			{
				this.Logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Retrieving subfolders names in the folder located at {0}", folderPath));
				
				return this.Storage.GetSubfolders (folderPath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not get the subfolders names located at {0}", folderPath), ex);
			}
		}

		public IFile GetFileContent(IUserConfig config, string filePath)
		{
			try
			{
				InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Retrieving the file located at {0}", filePath));
				
				// The returned file gets only the last segment of the path as its name, together
				// with the full byte content read from storage.
				return this.FileFactory.Create (SystemPaths.GetFileName(filePath), this.Storage.ReadBytes (filePath));
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not find or read the file located at {0}", filePath), ex);
			}
		}

		public IObservable<IFile> GetAllFiles(IUserConfig config, string folderPath)
		{
			// Work runs synchronously during subscription: the names are listed, then each file is
			// read and pushed before the returned task completes.
			return Observable.Create<IFile> (
				(observer, ct) =>
				{
					try
					{
						this.Logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Retrieving all files in the folder located at {0}", folderPath));

						var fileNames = this.GetAllFilesNames (config, folderPath);
						foreach (var fileName in fileNames)
						{
							// Cancellation is checked before each file, so a file already being
							// read is still delivered.
							if (ct.IsCancellationRequested)
							{
								break;
							}

							observer.OnNext (this.GetFileContent (config, SystemPaths.CombinePath (folderPath, fileName)));
						}

						// A cancelled run ends with TaskCanceledException rather than completion,
						// even if every file was already pushed.
						if (ct.IsCancellationRequested)
						{
							observer.OnError (new TaskCanceledException ("GetAllFiles"));
						}
						else
						{
							observer.OnCompleted ();
						}
					}
					catch (ImmutableStorageException ex)
					{
						observer.OnError (new StoreException (string.Format (
							CultureInfo.InvariantCulture, "Could not get all files located at {0}", folderPath), ex));
					}

					// All work is finished by this point, so there is nothing to release on
					// unsubscribe.
					return Task.FromResult (Disposable.Empty);
				});
		}

		public bool FileDoesExist(IUserConfig config, string filePath)
		{
			try
			{
				InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Checking if the file located at {0} exists", filePath));
				
				return this.Storage.FileExists (filePath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not check if the file located at {0} exists", filePath), ex);
			}
		}

		public bool FolderDoesExist(IUserConfig config, string folderPath)
		{
			try
			{
				InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Checking if the folder located at {0} exists", folderPath));
				
				return this.Storage.FolderExists (folderPath);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException (string.Format (
					CultureInfo.InvariantCulture, "Could not check if the folder located at {0} exists", folderPath), ex);
			}
		}

		public async Task ApplyChanges(IUserConfig config, string message)
		{
			try
			{
				InterfaceProvider.Provide<ILogger> ().WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Storage::Store - Applying changes with commit message: {0}", message));
				
				await this.Storage.CommitAsync (message).ConfigureAwait(false);
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException ("Could not apply changes", ex);
			}
		}

		public void CancelChanges(IUserConfig config)
		{
			try
			{
				InterfaceProvider.Provide<ILogger> ().WriteLine(config, "Storage::Store - Cancelling changes");
				
				this.Storage.CancelChanges ();
			}
			catch (ImmutableStorageException ex)
			{
				throw new StoreException ("Could not cancel changes", ex);
			}
		}

		public bool TryInsertVersion(IUserConfig config, string version)
		{
			// Inserts only into a store that has no version yet and commits at once; the return
			// value tells whether it wrote.
			if (!this.Storage.FileExists (".version"))
			{
				this.Storage.Write (".version", version);
				this.Storage.Commit (string.Format (CultureInfo.InvariantCulture, "Set store version to {0}", version));
				
				return true;
			}
			return false;
		}

		public string GetVersion(IUserConfig config)
		{
			return this.Storage.Read (".version");
		}

		public void CheckVersion(IUserConfig config, string version)
		{
			var storeVersion = this.GetVersion(config);
			
			// Each dot-separated part is parsed as an integer; a non-numeric part makes int.Parse
			// throw FormatException.
			var oldVersion = storeVersion.Split(new [] { '.' }).Select (s => int.Parse (s, CultureInfo.InvariantCulture)).ToList();
			var newVersion = version.Split(new [] { '.' }).Select (s => int.Parse (s, CultureInfo.InvariantCulture)).ToList();

			// The major parts must be equal in both directions. The minor part may be lower in the
			// store but not higher, and further parts are ignored. For example, store 1.4 against
			// supported 1.2 throws NewerStoreVersion, while store 1.2 against 1.4 passes.
			if (oldVersion[0] > newVersion[0])
			{
				throw new StoreVersionException (string.Format (
					CultureInfo.InvariantCulture,
					"The version of the current store ({0}) is newer than the version supported by this Payment ({1}). This could lead to unexpected behaviour and damage the store. Operations are therefore forbidden. Please upgrade your software.",
					storeVersion, version), StoreVersionException.Errors.NewerStoreVersion, null);
			}
			if (oldVersion[0] < newVersion[0])
			{
				throw new StoreVersionException (string.Format (
					CultureInfo.InvariantCulture,
					"The version of the current store ({0}) is older than the version supported by this Payment ({1}). This could lead to unexpected behaviour and damage the store. Operations are therefore forbidden. Please ask Quanotra for a patch and apply it.",
					storeVersion, version), StoreVersionException.Errors.OlderStoreVersion, null);
			}

			if (oldVersion[1] > newVersion[1])
			{
				throw new StoreVersionException (string.Format (
					CultureInfo.InvariantCulture,
					"The version of the current store ({0}) is newer than the version supported by this Payment ({1}). This could lead to unexpected behaviour and damage the store. Operations are therefore forbidden. Please upgrade your software.",
					storeVersion, version), StoreVersionException.Errors.NewerStoreVersion, null);
			}
		}

		public void UpdateVersion(IUserConfig config, string newVersion)
		{
			// The previous version is read only so it can be written into the commit message.
			var oldVersion = this.GetVersion(config);

			this.Storage.Write (".version", newVersion);
			this.Storage.Commit (string.Format (CultureInfo.InvariantCulture, "Updating store version from {0} to {1}", oldVersion, newVersion));
		}

		#endregion


		#region IDisposable

		public void Dispose()
		{
			this.Storage.Dispose();
		}

		#endregion

		/// <summary>
		/// One list instance is shared by every missing-folder result.
		/// </summary>
		private static readonly IEnumerable<string> Empty = new List<string>();
	}
}
