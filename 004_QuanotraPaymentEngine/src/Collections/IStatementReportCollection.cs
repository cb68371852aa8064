using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Statement;


namespace Quanotra.Payment.Engine.Collections
{
	/// <summary>
	/// Interface that defines a collection that stores satement reports
	/// </summary>
	public interface IStatementReportCollection
	{
		/// <summary>
		/// Adds a series of statement reports to the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statementReports">The collection of statement reports that will be added</param>
		void AddStatementReports(IUserConfig config, params IStatementReport[] statementReports);

		/// <summary>
		/// Removes a series of statement reports from the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statementReportsIds">The series of statemtn reports that will be removed from the collection. The strings are the ids of the statement reports</param>
		void RemoveStatementReports(IUserConfig config, params string[] statementReportsIds);

		/// <summary>
		/// Deletes all statement reports in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		void DeleteAllStatementReports(IUserConfig config);

		/// <summary>
		/// Gets a statement report from the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statementReportId">The id of the statement report that will be returned</param>
		/// <returns></returns>
		IStatementReport GetStatementReport(IUserConfig config, string statementReportId);

		/// <summary>
		/// Verifies whether a statement report exists in the collection or not
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statementReportId">The id of the statement report for which the existence is verified</param>
		/// <returns></returns>
		bool StatementReportExists(IUserConfig config, string statementReportId);
	}
}
