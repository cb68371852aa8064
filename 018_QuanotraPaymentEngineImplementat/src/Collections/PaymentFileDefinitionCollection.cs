using System.Collections.Generic;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Collections;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;


namespace Quanotra.Payment.Engine.Implementation.Collections
{
    /// <summary>
    /// The concrete implementation of the <see cref="IPaymentFileDefinitionCollection"/>.
    /// </summary>
    internal class PaymentFileDefinitionCollection : IPaymentFileDefinitionCollection
    {
        /// <summary>
        /// Store obtained once at construction; every call on this instance uses the same store,
        /// keyed per user by the config passed in.
        /// </summary>
        private readonly IStore Store;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentFileDefinitionCollection"/> class.
        /// </summary>
        public PaymentFileDefinitionCollection()
        {
            this.Store = InterfaceProvider.Provide<IStore>();
        }

        /// <summary>
        /// Adds the payment file definitions to the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="paymentFileDefinitions">The payment file definitions to add.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void AddPaymentFileDefinitions(IUserConfig config, params IPaymentFileDefinition[] paymentFileDefinitions)
        {
            // The factory is resolved per call, so the same factory serializes every definition in
            // this batch.
            IPaymentFileDefinitionFactory serializer = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();

            foreach (IPaymentFileDefinition paymentFileDefinition in paymentFileDefinitions)
            {
                // Serialization happens before the try, so a failure here is not wrapped as an
                // EngineOperationException and stops the batch.
                string jsonPaymentFileDefinition = serializer.ExportToJson(paymentFileDefinition);

                try
                {

                    // Add only if new: an existing id is skipped silently, never overwritten, so a
                    // changed definition with the same id keeps its stored version.
                    if (!this.PaymentFileDefinitionExists(config, paymentFileDefinition.Identification))
                    {
                        // Keyed by Identification; a duplicate id later in the same batch is
                        // skipped by the existence check above.
                        this.Store.AddElementToCollection(config, "PaymentFiles", paymentFileDefinition.Identification, jsonPaymentFileDefinition);
                    }
                }
                catch (StoreException ex)
                {
                    // Items earlier in the batch stay stored when a later one fails; there is no
                    // rollback.
                    throw new EngineOperationException(
                        string.Format("Could not add the payment file with id {0}",
                            paymentFileDefinition.Identification), ex);
                }
            }
        }

        /// <summary>
        /// Removes the payment file definitions from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="paymentFileDefinitionsIds">The payment file definitions ids to remove.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void RemovePaymentFileDefinitions(IUserConfig config, params string[] paymentFileDefinitionsIds)
        {
            // Each id is removed in turn; a store failure stops the loop and leaves the earlier
            // removals in place.
            foreach (string paymentFileDefinitionId in paymentFileDefinitionsIds)
            {
                try
                {
                    this.Store.RemoveElementFromCollection(config, "PaymentFiles", paymentFileDefinitionId);
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException(
                        string.Format("Could not remove the payment file with id {0}",
                            paymentFileDefinitionId), ex);
                }
            }
        }

        /// <summary>
        /// Deletes all payment files from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void DeleteAllPaymentFileDefinitions(IUserConfig config)
        {
            try
            {
                // Destroys the whole "PaymentFiles" collection for this user rather than removing
                // entries one by one.
                this.Store.DestroyCollection(config, "PaymentFiles");
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not delete all payment files", ex);
            }
        }

        /// <summary>
        /// Gets all the stored payment file definitions ids.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <returns>All the stored payment file definitions ids.</returns>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public IEnumerable<string> GetPaymentFileDefinitionIds(IUserConfig config)
        {
            try
            {
                // The store's sequence is returned as is, so any store error raised during later
                // enumeration escapes this try block.
                return this.Store.GetAllElementsIdsFromCollection(config, "PaymentFiles");
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not get all payment files ids", ex);
            }
        }

        /// <summary>
        /// Gets the payment file definition with the specified id.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="paymentFileDefinitionId">The payment file definition identifier.</param>
        /// <returns>The payment file definition with the specified id.</returns>
        public IPaymentFileDefinition GetPaymentFileDefinition(IUserConfig config, string paymentFileDefinitionId)
        {
            IPaymentFileDefinitionFactory deserializer = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();

            // Not wrapped: a store failure or unknown id reaches the caller as whatever the store
            // throws, not as EngineOperationException.
            string jsonPaymentFileDefinition = this.Store.GetElementFromCollection(config, "PaymentFiles", paymentFileDefinitionId).Content;

            return deserializer.CreateFromJson(jsonPaymentFileDefinition);
        }

        /// <summary>
        /// Checks whether a payment file definition exists within the engine.
        /// Returns true if the payment file exists, false otherwise.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="paymentFileDefinitionId">The payment file definition id.</param>
        /// <returns>True if the payment file definition exists, false otherwise.</returns>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public bool PaymentFileDefinitionExists(IUserConfig config, string paymentFileDefinitionId)
        {
            try
            {
                // Also used by AddPaymentFileDefinitions, so a failure here surfaces there as an
                // add failure.
                return this.Store.ElementDoesExistInCollection(config, "PaymentFiles", paymentFileDefinitionId);
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not check if the payment file exists", ex);
            }
        }
    }
}
