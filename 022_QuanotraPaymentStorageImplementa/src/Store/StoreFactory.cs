/*
 * Opens the store for a user. It resolves the Store path from the config, logs it and calls
 * StorageHacks.Instance.TryCopyDefaultStore. It then creates and initializes the immutable storage
 * and wraps it in an ImmutableStore. A StoragePathException from any of these steps becomes a
 * StoreInitializationException with the InvalidStorePath error; other exceptions pass through
 * unchanged.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Implementation.File;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Storage.Store;
using Quanotra.Tools.ImmutableStorage;
using Quanotra.Tools.ImmutableStorage.Exceptions;

using System.Globalization;
using Quanotra.Payment.Storage.Exceptions;

namespace Quanotra.Payment.Storage.Implementation.Store
{
	internal class StoreFactory : IStoreFactory
	{
		#region IStoreFactory

		public IStore Create(IUserConfig config)
		{
			try
			{
				var storePath = SystemPaths.GetRealPath (config, "Store");

				var logger = InterfaceProvider.Provide<ILogger> ();
				logger.WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Store - Creating immutable storage located at {0}", storePath));

				StorageHacks.Instance.TryCopyDefaultStore (config);

				var immutableStorage = ImmutableStorageFactory.CreateStorage (storePath, false);
				immutableStorage.Init();
				return new ImmutableStore (immutableStorage);
			}
			catch (StoragePathException ex)
			{
				throw new StoreInitializationException ("Could not initialize the store", StoreInitializationException.Errors.InvalidStorePath, ex);
			}
		}

		#endregion
	}
}
