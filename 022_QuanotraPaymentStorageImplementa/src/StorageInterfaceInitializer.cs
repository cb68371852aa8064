/*
 * Registers one shared instance each of the logger, file system, file reader, file writer and
 * store factory with InterfaceProvider. This has to run before ImmutableStore or StoreFactory
 * resolve ILogger.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Implementation.File;
using Quanotra.Payment.Storage.Implementation.Log;
using Quanotra.Payment.Storage.Implementation.Store;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Storage.Implementation
{
	public sealed class StorageInterfaceInitializer
	{
		public static void Initialize()
		{
			InterfaceProvider.Register<ILogger>(new Logger());
			InterfaceProvider.Register<IFileSystem>(new FileSystem());
			InterfaceProvider.Register<IFileReader>(new FileReader());
			InterfaceProvider.Register<IFileWriter>(new FileWriter());
			InterfaceProvider.Register<IStoreFactory>(new StoreFactory());
		}
	}
}
