using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Collections;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Collections
{
    /// <summary>
    /// The concrete implementation of the <see cref="IStatusReportCollection"/>.
    /// </summary>
    internal class StatusReportCollection : IStatusReportCollection
    {
        /// <summary>
        /// Store obtained once at construction and shared by every call on this instance.
        /// </summary>
        private readonly IStore Store;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusReportCollection"/> class.
        /// </summary>
        public StatusReportCollection()
        {
            this.Store = InterfaceProvider.Provide<IStore>();
        }

        /// <summary>
        /// Adds the status reports to the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="statusReports">The status reports to add.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void AddStatusReports(IUserConfig config, params IStatusReport[] statusReports)
        {
            // Serialization runs before the try, so its failures are not wrapped and end the
            // batch.
            IStatusReportFactory serializer = InterfaceProvider.Provide<IStatusReportFactory>();

            foreach (IStatusReport statusReport in statusReports)
            {
                string jsonStatusReport = serializer.ExportToJson(statusReport);

                try
                {
                    // Reports are keyed by PaymentIdentification, so one report per payment is
                    // kept; later reports for the same payment are skipped, not stored.
                    if (!this.StatusReportExists(config, statusReport.PaymentIdentification))
                    {
                        this.Store.AddElementToCollection(config, "StatusReports", statusReport.PaymentIdentification, jsonStatusReport);
                    }
                }
                catch (StoreException ex)
                {
                    // Earlier reports in the batch remain stored when a later one fails.
                    throw new EngineOperationException(
                        string.Format("Could not add the status report with id {0}",
                            statusReport.PaymentIdentification), ex);
                }
            }
        }

        /// <summary>
        /// Removes the status reports from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="statusReportsIds">The status reports ids to remove.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void RemoveStatusReports(IUserConfig config, params string[] statusReportsIds)
        {
            foreach (string statusReportId in statusReportsIds)
            {
                try
                {
                    // A failure stops the loop; ids already handled stay removed.
                    this.Store.RemoveElementFromCollection(config, "StatusReports", statusReportId);
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException(
                        string.Format("Could not remove the status report with id {0}",
                            statusReportId), ex);
                }
            }
        }

        /// <summary>
        /// Deletes all status reports from the store.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public void DeleteAllStatusReports(IUserConfig config)
        {
            try
            {
                // Drops the entire "StatusReports" collection for this user.
                this.Store.DestroyCollection(config, "StatusReports");
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not delete all status reports", ex);
            }
        }

        /// <summary>
        /// Gets the status report with the specified id.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="statusReportId">The status report identifier.</param>
        /// <returns>The status report with the specified id.</returns>
        public IStatusReport GetStatusReport(IUserConfig config, string statusReportId)
        {
            IStatusReportFactory deserializer = InterfaceProvider.Provide<IStatusReportFactory>();

            // Not wrapped in a StoreException handler, unlike the other members.
            string jsonStatusReport = this.Store.GetElementFromCollection(config, "StatusReports", statusReportId).Content;

            return deserializer.CreateFromJson(jsonStatusReport);
        }

        /// <summary>
        /// Checks whether a status report exists within the engine.
        /// Returns true if the status report exists, false otherwise.
        /// </summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="statusReportId">The status report id.</param>
        /// <returns>True if the status report exists, false otherwise.</returns>
        /// <exception cref="EngineOperationException">Operation failed.</exception>
        public bool StatusReportExists(IUserConfig config, string statusReportId)
        {
            try
            {
                return this.Store.ElementDoesExistInCollection(config, "StatusReports", statusReportId);
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException("Could not check if the status report exists", ex);
            }
        }
    }
}
