using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.StatusReport;


namespace Quanotra.Payment.Engine.Collections
{
	/// <summary>
	/// Interface that defines a collection that stores status reports
	/// </summary>
	public interface IStatusReportCollection
	{
		/// <summary>
		/// Adds a series of status reports to the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statusReports">The collection of status reports that will be added</param>
		void AddStatusReports(IUserConfig config, params IStatusReport[] statusReports);

		/// <summary>
		/// Removes a series of status reports from the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statusReportsIds">The series of status reports that must be removed from the collection. The strings are the ids of the status reports</param>
		void RemoveStatusReports(IUserConfig config, params string[] statusReportsIds);

		/// <summary>
		/// Deletes all status reports in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		void DeleteAllStatusReports(IUserConfig config);

		/// <summary>
		/// Gets a status report in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statusReportId">The id of the status report that will be returned</param>
		/// <returns></returns>
		IStatusReport GetStatusReport(IUserConfig config, string statusReportId);

		/// <summary>
		/// Verifies whether a status report exists in the collection
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="statusReportId">The id of the status report for which the existence is verified</param>
		/// <returns></returns>
		bool StatusReportExists(IUserConfig config, string statusReportId);
	}
}
