using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System.Collections.Generic;


namespace Quanotra.Payment.Engine.Buckets
{
	/// <summary>
	/// Interface that defines a bucket that stores temporary files
	/// </summary>
	public interface ITemporaryFilesFolder
	{
		/// <summary>
		/// Adds a series of temporary files to the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="files">The collection of temporary files that will be added</param>
		void AddFiles(IUserConfig config, params IFile[] files);

		/// <summary>
		/// Removes a series of temporary files from the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="filesNames">The series of temporary files that will be removed from the bucket</param>
		void RemoveFiles(IUserConfig config, params string[] filesNames);

		/// <summary>
		/// Deletes all temporary files in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		void DeleteAllFiles(IUserConfig config);

		/// <summary>
		/// Gets the list of all temporary files in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <returns></returns>
		IEnumerable<IFile> GetAllFiles(IUserConfig config);

		/// <summary>
		/// Gets a temporary file from the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="fileName">The name of the temporary file that will be returned</param>
		/// <returns></returns>
		IFile GetFile(IUserConfig config, string fileName);

		/// <summary>
		/// Verifies whether a temporary file exists in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="fileName">The name of the temporary file for which the existence is verified</param>
		/// <returns></returns>
		bool FileExists(IUserConfig config, string fileName);
	}
}
