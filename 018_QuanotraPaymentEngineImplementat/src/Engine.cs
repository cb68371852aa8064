/*
 * Guards the storage layout version and commits or discards pending store changes. CheckVersion
 * registers the engine's version, reads the stored version and checks it against the engine's.
 * When storage reports 1.0, it migrates folders to the 1.1 layout and then records the new
 * version. ApplyChanges and CancelChanges wrap store failures in CommitOperationException with
 * separate codes.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Engine.Implementation
{
    internal class Engine : IEngine
    {
        private readonly IStore Store;
        private static readonly string Version = "1.1";

        public Engine()
        {
            Store = InterfaceProvider.Provide<IStore>();
        }

        public void CheckVersion(IUserConfig config)
        {
            this.Store.AddVersion(config, Version);
            // The stored version is read after AddVersion but before the check and any migration.
            // The comparison below therefore uses the value the store reports at this point.
            var storageVersion = this.Store.GetVersion(config);
            this.Store.CheckVersion(config, Version);
            // Version is the constant "1.1", so in practice the migration runs only when storage
            // reports "1.0".
            if(storageVersion == "1.0" && Version == "1.1")
            {
                MigrationRoutines.Instance.From_1_0_To_1_1(config);
                // If the migration throws, this line is skipped and the stored version stays at
                // 1.0.
                this.Store.UpdateVersion(config, Version);
            }
        }

        public async Task ApplyChanges(IUserConfig config, string message)
        {
            try
            {
                // ConfigureAwait(false) lets the continuation run without returning to the
                // caller's captured context.
                await this.Store.ApplyChanges(config, message).ConfigureAwait(false);
            }
            catch (StoreException e)
            {
                throw new CommitOperationException("Could not apply changes", CommitOperationException.CommitError, e);
            }
        }

        public void CancelChanges(IUserConfig config)
        {
            try
            {
                this.Store.CancelChanges(config);
            }
            catch (StoreException e)
            {
                throw new CommitOperationException("Could not cancel changes", CommitOperationException.CancelError, e);
            }
        }
    }
}
