/*
 * Keeps one initialized immutable storage per issuer, created on first request and reused by later
 * calls. Get resolves the issuer's store path, tries to copy a default store there, then creates,
 * initializes and caches the storage under the issuer. Dispose releases one issuer's storage or
 * all of them. The manager itself is created on first access to Instance.
 */
using System;
using System.Collections.Concurrent;

using Quanotra.Tools.ImmutableStorage;
using Quanotra.Tools.ImmutableStorage.Exceptions;

using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Implementation.File;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Storage.Implementation.Store
{
	/// <summary>
	/// This is a singleton
	/// </summary>
	internal class ImmutableStorageManager : IDisposable
	{
		//-------
		// Singleton instance
		//-------
		private static ImmutableStorageManager instance;

		private  readonly ConcurrentDictionary<string, IImmutableStorage> Storages;

		// Function to get an immutable storage
		public IImmutableStorage Get(IUserConfig config)
		{
			try
			{
				// Create a store if needed
				if (!Storages.ContainsKey(config.Issuer))
				{
					// Initialize the store instance
					string immutableStoragePath = SystemPaths.GetRealPath(config, "Store");
					InterfaceProvider.Provide<ILogger>().WriteLine(config, $"Storage::Store - Adding immutable storage located at {immutableStoragePath}");

					// Runs before the storage is created, so a default store can be placed at the
					// path first.
					StorageHacks.Instance.TryCopyDefaultStore(config);
					IImmutableStorage storage = ImmutableStorageFactory.CreateStorage(immutableStoragePath, false);
					storage.Init();

					// The update delegate throws, so an existing entry is never replaced; if
					// another call added this issuer after the check above, this call throws.
					Storages.AddOrUpdate(
						config.Issuer,
						storage,
						(k, s) => throw new InvalidOperationException("Cannot update immutable storage")
					);
				}

				return Storages[config.Issuer];
			}
			catch (StoragePathException ex)
			{
				// Only path errors are wrapped; other exceptions from creation or Init propagate
				// unchanged.
				throw new StoreInitializationException("Could not initialize the store", StoreInitializationException.Errors.InvalidStorePath, ex);
			}
		}

		public void Dispose(string issuer)
		{
			IImmutableStorage value;
			// If the issuer is absent, value stays null and nothing is disposed.
			Storages.TryRemove(issuer, out value);

			if (value != null)
			{
				value.Dispose();
			}
		}

		public void Dispose()
		{
			// Keys returns a snapshot, so removing entries inside the loop does not disturb the
			// iteration.
			foreach (string key in Storages.Keys)
			{
				Dispose(key);
			}

			Storages.Clear();
		}

		// Private constructor
		private ImmutableStorageManager()
		{
			Storages = new ConcurrentDictionary<string, IImmutableStorage>();
		}

		/// <summary>
		/// Accessor for singleton instance
		/// </summary>
		/// <returns>The singleton instance of ImmutableStore</returns>
		public static ImmutableStorageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ImmutableStorageManager();
				}

				return instance;
			}
		}
	}
}
