using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;


namespace Quanotra.Payment.Engine.Buckets
{
	/// <summary>
	/// Interface that defines a bucket that stores .dta files
	/// </summary>
	public interface IDtaFileBucket
	{
		/// <summary>
		/// Adds a series of .dta files to the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFiles">The collection of .dta files that will be added</param>
		void AddDtaFiles(IUserConfig config, params IFile[] dtaFiles);

		/// <summary>
		/// Removes a series of .dta files from the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFilesNames">The series of .dta files that will be removed from the bucket. The strings are the names of the .dta file</param>
		void RemoveDtaFiles(IUserConfig config, params string[] dtaFilesNames);

		/// <summary>
		/// Deletes all .dta files in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		void DeleteAllDtaFiles(IUserConfig config);

		/// <summary>
		/// Gets a .dta file from the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFileName">The name of the .dta file that will be returned</param>
		/// <returns></returns>
		IFile GetDtaFile(IUserConfig config, string dtaFileName);

		/// <summary>
		/// Verifies whether a .dta file exists in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="dtaFileName">The name of the .dta file for which the existence is verified</param>
		/// <returns></returns>
		bool DtaFileExists(IUserConfig config, string dtaFileName);
	}
}
