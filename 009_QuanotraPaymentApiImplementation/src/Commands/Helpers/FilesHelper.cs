using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base.Config;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands.Helpers
{
	/// <summary>
    /// Utility methods for dealing with files.
    /// </summary>
	internal class FilesHelper
	{
		/// <summary>
		/// The single instance is created on first access.
		/// </summary>
		public static FilesHelper Instance
		{
			get
			{
				if (FilesHelper.instance == null)
				{
					FilesHelper.instance = new FilesHelper();
				}
				return FilesHelper.instance;
			}
		}

		private FilesHelper()
		{
		}

		/// <summary>
		/// This sends one InvalidFileFormat warning per name, so duplicates are warned twice and an
		/// empty list sends nothing. Any function with the DispatchWarning shape can be passed in.
		/// </summary>
		public void DispatchIgnoredFiles(
			Action<Guid, IUserConfig, WarningCodes, string> dispatchWarning,
			ICommand cmd,
			IEnumerable<string> ignoredFiles)
		{
			foreach (var file in ignoredFiles)
			{
				dispatchWarning(
					cmd.Identification,
					cmd.UserConfig,
					WarningCodes.InvalidFileFormat,
					file);
			}
		}

		static FilesHelper instance;
	}
}
