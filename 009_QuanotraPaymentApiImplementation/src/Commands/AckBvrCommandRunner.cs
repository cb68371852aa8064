namespace Quanotra.Payment.Api.Implementation.Commands
{
	using System.Threading.Tasks;

	using Quanotra.Payment.Api.Commands;
	using Quanotra.Payment.Base;
	using Quanotra.Payment.Engine;
	using Quanotra.Payment.Engine.Queues;

	using System.Threading;

	/// <summary>
	/// This class processes a Ack BVR command
	/// </summary>
	internal class AckBvrCommandRunner : CommandRunner
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context">The context of the command</param>
		public AckBvrCommandRunner(CommandContext context)
			: base(context)
		{
		}


		/// <summary>
		/// Executes the command runner
		/// </summary>
		public override async Task Run(ICommand command, CancellationToken token)
		{
			var cmd = command as AckBvrCommand;

			this.LogBegin(command.UserConfig, "ACK_BVR", command.Identification);

			// Completion is dispatched only after the acknowledgement has been committed.
			await this.WriteToStore(cmd, token);
			this.Logger.WriteLine(cmd.UserConfig, $"Api::CommandProcessor - Acknowledging of bvr with id {cmd.BvrId} correctly executed");
			await this.DispatchCompleted(cmd);

			this.LogEnd(command.UserConfig, "ACK_BVR", command.Identification);
		}

		/// <summary>
		/// Writes the changes to the database
		/// </summary>
		/// <param name="cmd">The AckBvrCommand to write to the database</param>
		/// <param name="token">The <see cref="CancellationToken"/></param>
		private async Task WriteToStore(AckBvrCommand cmd, CancellationToken token)
		{
			// A cancelled token skips both the acknowledgement and the commit, and Run logs no
			// success.
			token.ThrowIfCancellationRequested();

			// The single id is wrapped in a one-element array because SetBvrAcknowledged takes a
			// batch of ids. It is recorded before the commit below.
			InterfaceProvider.Provide<IBvrQueue>().SetBvrAcknowledged(cmd.UserConfig, new string[] { cmd.BvrId });

			await InterfaceProvider
				.Provide<ICommitEngine>()
				.ApplyChanges(cmd.UserConfig, $"Api::CommandProcessor - Acknowledging of bvr with id {cmd.BvrId}")
				.ConfigureAwait(false);
		}
	}
}
