using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Collections;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Collections
{
	/// <summary>
	/// Implementation of <see cref="IStatementReportCollection" />
	/// </summary>
	internal class StatementReportCollection : IStatementReportCollection
	{
		private readonly IStore Store;

		public StatementReportCollection()
		{
			// The store is resolved once per instance, so every call on this collection uses the
			// same store object.
			this.Store = InterfaceProvider.Provide<IStore>();
		}

		/// <summary>
		/// Add statement reports
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="statementReports">Any number of statement reports <see cref="IStatementReport" /></param>
		/// <exception cref="EngineOperationException">Could not add element</exception>
		public void AddStatementReports(IUserConfig config, params IStatementReport[] statementReports)
		{
			var factory = InterfaceProvider.Provide<IStatementReportFactory>();
			foreach (var statementReport in statementReports)
			{
				// Serialization is outside the try block, so factory failures are not wrapped.
				var json = factory.ExportToJson(statementReport);
				try
				{
					// StatementReportExists wraps its own StoreException into an
					// EngineOperationException, which this catch does not intercept, so it passes
					// through unchanged.
					if (!this.StatementReportExists(config, statementReport.Identification))
					{
						// Reports whose Identification is already stored are skipped rather than
						// overwritten.
						this.Store.AddElementToCollection(config, "StatementReports", statementReport.Identification, json);
					}
				}
				catch (StoreException ex)
				{
					throw new EngineOperationException($"Could not add the statement report with id {statementReport.Identification}", ex);
				}
			}
		}

		/// <summary>
		/// Remove statement reports
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="statementReportsIds">Any number of statement reports ids</param>
		/// <exception cref="EngineOperationException">Could not remove element</exception>
		public void RemoveStatementReports(IUserConfig config, params string[] statementReportsIds)
		{
			foreach (var statementReportId in statementReportsIds)
			{
				try
				{
					// Removal is attempted for every id without a prior existence check; whether
					// an unknown id throws depends on the store.
					this.Store.RemoveElementFromCollection(config, "StatementReports", statementReportId);
				}
				catch (StoreException ex)
				{
					throw new EngineOperationException($"Could not remove the statement report with id {statementReportId}", ex);
				}
			}
		}

		/// <summary>
		/// Empty the statement reports collection
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <exception cref="EngineOperationException">Could not delete element</exception>
		public void DeleteAllStatementReports(IUserConfig config)
		{
			try
			{
				// The entire collection is destroyed, not only the reports known to this instance.
				this.Store.DestroyCollection(config, "StatementReports");
			}
			catch (StoreException ex)
			{
				throw new EngineOperationException("Could not delete all statement reports", ex);
			}
		}

		/// <summary>
		/// Get a statement report from the statement reports collection
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="statementReportId">A statement report id</param>
		/// <returns>An <see cref="IStatementReport" /></returns>
		public IStatementReport GetStatementReport(IUserConfig config, string statementReportId)
		{
			var factory = InterfaceProvider.Provide<IStatementReportFactory>();
			// Unlike the existence check, store failures here are not wrapped and reach the caller
			// as StoreException.
			var json = this.Store.GetElementFromCollection(config, "StatementReports", statementReportId).Content;

			return factory.CreateFromJson(json);
		}

		/// <summary>
		/// Check if the statement report does exist in the statement reports collection
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="statementReportId">A statement report id</param>
		/// <returns><c>True</c> if the statement report does exist in the collection, <c>false</c> otherwise</returns>
		public bool StatementReportExists(IUserConfig config, string statementReportId)
		{
			try
			{
				return this.Store.ElementDoesExistInCollection(config, "StatementReports", statementReportId);
			}
			catch (StoreException ex)
			{
				throw new EngineOperationException("Could not check if the statement report exists", ex);
			}
		}
	}
}
