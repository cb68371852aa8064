using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Dta;
using System.Collections.Generic;


namespace Quanotra.Payment.Engine.Queues
{
	/// <summary>
	/// Processing states for .dta files held by IDtaQueue. AddDtaFiles starts an entry here and
	/// SetDtaTransmitted moves it on, while GetReceivedDta returns only the entries still in
	/// Received.
	/// </summary>
	public enum DtaStatuses
	{
		/// <summary>
		/// Explicit values keep each state's number fixed if members are reordered.
		/// </summary>
		Received = 0,
		/// <summary>
		/// Only SetDtaTransmitted on IDtaQueue leads to this state.
		/// </summary>
		Transmitted = 1,
	}


	/// <summary>
	/// Interface that defines a queue that stores references to .dta files
	/// </summary>
	public interface IDtaQueue
	{
		/// <summary>
		/// Adds a series of .dta files to the queue
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFiles">The collection of reference to .dta file that will be added</param>
		void AddDtaFiles(IUserConfig config, params IDtaFile[] dtaFiles);

		/// <summary>
		/// Sets a series of .dta files to the status : Transmitted
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFileNames">The series of .dta files whose status will be changed</param>
		void SetDtaTransmitted(IUserConfig config, params string[] dtaFileNames);

		/// <summary>
		/// Verifies whether a .dta file exists or not
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFileName">The name of the .dta fule for which the existence is verified</param>
		/// <returns></returns>
		bool DtaExists(IUserConfig config, string dtaFileName);

		/// <summary>
		/// Gets the list of all .dta file that have been received 
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <returns></returns>
		IEnumerable<IDtaFile> GetReceivedDta(IUserConfig config);
	}

}
