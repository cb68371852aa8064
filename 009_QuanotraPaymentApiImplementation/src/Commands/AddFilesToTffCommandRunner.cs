using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Tff;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
	/// Processor for the AddFilesToTffCommand.
	/// </summary>
	internal class AddFilesToTffCommandRunner : CommandRunner<AddFilesToTffCommand>
	{
		#region ICommandRunner Members
		/// <summary>
		/// Process the command, which can modify the engine and dispatch answers and reports as a result.
		/// </summary>
		/// <returns>A task handling the processing.</returns>
		public override async Task Run()
		{
			// Warnings for unsupported files are dispatched before anything is added. The result
			// is a list, so counting it again does not repeat filtering or warnings.
			var files = this.FilterFilesAndDispatch();

			await this.AddFiles(files).ConfigureAwait(continueOnCapturedContext: false);

			this.Logger.WriteLine(
				this.Command.UserConfig,
				"Api::CommandProcessor - Adding of files to the TFF correctly executed");
		}
		#endregion

		/// <summary>
		/// Filters out unsupported files and returns a list with only supported files. Notifies of the presence of bad files.
		/// </summary>
		/// <returns>List of supported files</returns>
		private IEnumerable<IFile> FilterFilesAndDispatch()
		{
			var supportedFiles = new List<IFile>();
			// A null Files value means no files are added and no warnings are sent.
			if (this.Command.Files != null)
			{
				foreach (var file in this.Command.Files)
				{
					// if valid file 
					if (file.IsSupported())
					{
						supportedFiles.Add(file);
					}
					else // if not valid file
					{
						this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.InvalidFileFormat, file.FileName);
					}
				}
			}
			return supportedFiles;
		}

		/// <summary>
		/// Add files to the TFF
		/// </summary>
		/// <param name="files">The files to add</param>
		/// <returns>Awaitable task</returns>
		private async Task AddFiles(IEnumerable<IFile> files)
		{
			// When cancellation was requested, no total is set and no progress is dispatched.
			if (!this.Token.IsCancellationRequested)
			{
				// There is one operation per file plus one for the commit. For example, 3 files
				// give a total of 4. With no files the total is 1, and no progression follows.
				var engine = this.EngineProvider.Get<ITemporaryFilesFolder>();

				// total number of operations is the operations per file plus one for commit
				this.Completion.SetTotalOperations((files.Count()) + 1);

				// add all the files
				foreach (var file in files)
				{
					engine.AddFiles(this.Command.UserConfig, file);

					// Each file counts as one step once the engine has added it.
					this.Completion.DispatchProgression(1);
				}

				// The commit and its progress step happen only when at least one file was
				// supported.
				if (files.Count() > 0)
				{
					await this.EngineProvider.Get<ICommitEngine>()
					.ApplyChanges(this.Command.UserConfig, "Add some files to the TFF")
					.ConfigureAwait(continueOnCapturedContext: false);

					this.Completion.DispatchProgression(1);
				}
			}
		}
	}
}
