using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine.Tff;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
	/// Processor for the “Get TFF Files” command.
	/// </summary>
	internal class GetTffFilesCommandRunner : CommandRunner<GetTffFilesCommand>
	{
		#region ICommandRunner Members
		/// <summary>
		/// Process the command, which can modify the engine and dispatch answers and reports as a result.
		/// </summary>
		/// <returns>A task handling the processing.</returns>
		public override async Task Run()
		{
			await this.GetFiles().ConfigureAwait(continueOnCapturedContext: false);

			this.Logger.WriteLine(
				this.Command.UserConfig,
				"Api::CommandProcessor - Getting of the TFF files correctly executed");
		}
		#endregion

		/// <summary>
		/// Gets all the files from the TFF
		/// </summary>
		async Task GetFiles()
		{
			ITemporaryFilesFolder temporaryFiles = this.EngineProvider.Get<ITemporaryFilesFolder>();

			var filesToDispatch = temporaryFiles.GetAllFiles(this.Command.UserConfig);

			// The total is set from the folder's count before dispatching, so progress has a
			// denominator before the first file is sent.
			this.Completion.SetTotalOperations(temporaryFiles.GetFilesCount(this.Command.UserConfig));

			// The chunk size is 1, so each chunk holds exactly one file and Single() below is
			// valid. A larger size would make Single() throw.
			await filesToDispatch.ChunkifyAndDispatchProgression(
					this.Completion,
					chunk => 
					{
						this.DispatchEvent(
							this.Command.Identification,
							new FileContentEvent(chunk.Single()),
							this.Command.UserConfig);
					},
					this.Token, 1)
				.ConfigureAwait(false);
		}
	}
}
