/*
 * Forwards password and pending-change operations to the shared store. ApplyChanges and
 * CancelChanges catch any StoreException and rethrow it as a CommitOperationException with its own
 * error code, keeping the store error as the inner exception. The two password methods let store
 * exceptions pass through unchanged.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Engine.Implementation
{
    internal class CommitEngine : Engine, ICommitEngine
    {
        public CommitEngine(IStore store) 
            : base(store) {}

        public override void Dispose() { }

        public void SetPassword(IUserConfig config, string newPassword)
        {
            this.Store.SetPassword(config, newPassword);
        }

        public void CheckPassword(IUserConfig config)
        {
            this.Store.CheckPassword(config);
        }

        /// <summary>
        /// The store call is awaited inside the try, so a StoreException raised when the task
        /// completes is caught and wrapped too, not only one thrown synchronously.
        /// </summary>
        public async Task ApplyChanges(IUserConfig config, String message)
        {
            try
            {
                await this.Store.ApplyChanges(config, message);
            }
            catch (StoreException ex)
            {
                throw new CommitOperationException("Could not apply changes", CommitOperationException.Errors.CouldNotApplyChanges, ex);
            }
        }

        public void CancelChanges(IUserConfig config)
        {
            try
            {
                this.Store.CancelChanges(config);
            }
            catch (StoreException ex)
            {
                throw new CommitOperationException("Could not cancel changes", CommitOperationException.Errors.CouldNotCancelChanges, ex);
            }
        }
    }
}
