/*
 * Provides one lazily created shared instance that carries storage migration steps.
 * From_1_0_To_1_1 builds the old and new locations for received and acknowledged BVR entries. It
 * then moves each folder from Queues/Bvr/... to Bvrs/Statuses/... through StorageUtils, handling
 * received first and acknowledged second.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Utils
{
    internal class MigrationRoutines
    {
        private static MigrationRoutines instance;

        private readonly IStore Store;

        private MigrationRoutines()
        {
            Store = InterfaceProvider.Provide<IStore>();
        }

        public static MigrationRoutines Instance
        {
            get
            {
                // The instance is created on first access and the same object is returned
                // afterwards.
                if (instance == null)
                {
                    instance = new MigrationRoutines();
                }

                return instance;
            }
        }

        public void From_1_0_To_1_1(IUserConfig config)
        {
            IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var oldBvrReceivedPath = fileSystem.CombinePath("Queues", "Bvr", "Received");
            var newBvrReceivedPath = fileSystem.CombinePath("Bvrs", "Statuses", "Received");

            var oldBvrAcknowledgedPath = fileSystem.CombinePath("Queues", "Bvr", "Acknowledged");
            var newBvrAcknowledgedPath = fileSystem.CombinePath("Bvrs", "Statuses", "Acknowledged");

            // The two moves run in sequence. If the first throws, the acknowledged folder is not
            // moved.
            StorageUtils.Instance.MoveNonRecursiveFolder(config, oldBvrReceivedPath, newBvrReceivedPath);
            StorageUtils.Instance.MoveNonRecursiveFolder(config, oldBvrAcknowledgedPath, newBvrAcknowledgedPath);
        }
    }
}
