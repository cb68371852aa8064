using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Tff;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
	/// Processor for the “Clear TFF” command.
	/// </summary>
	internal class ClearTffCommandRunner : CommandRunner<ClearTffCommand>
	{
		#region ICommandRunner Members
		/// <summary>
		/// Process the command, which can modify the engine and dispatch answers and reports as a result.
		/// </summary>
		/// <returns>A task handling the processing.</returns>
		public override async Task Run()
		{
			await this.Clear().ConfigureAwait(continueOnCapturedContext: false);

			this.Logger.WriteLine(
				this.Command.UserConfig,
				"Api::CommandProcessor - Clearing of the TFF correctly executed");
		}
		#endregion

		/// <summary>
		/// Clears the Temporary Files Folder
		/// </summary>
		/// <returns>Awaitable task</returns>
		async Task Clear()
		{
			// Cancellation is checked once, before the deletion. Once deletion has started, the
			// commit always follows.
			if (!this.Token.IsCancellationRequested)
			{
				// The deletion is done first, and ApplyChanges commits it. Both steps use the same
				// user configuration.
				this.EngineProvider
					.Get<ITemporaryFilesFolder>()
					.DeleteAllFiles(this.Command.UserConfig);

				await this.EngineProvider
					.Get<ICommitEngine>()
					.ApplyChanges(this.Command.UserConfig, "Clear the TFF")
					.ConfigureAwait(continueOnCapturedContext: false);
			}
		}
	}
}
