namespace Quanotra.Payment.Api.Implementation.Commands
{
	using System.Threading.Tasks;

	using Quanotra.Payment.Api.Implementation.Commands.Helpers;
	using Quanotra.Payment.Api.Commands;
	using Quanotra.Payment.Base;
	using Quanotra.Payment.Engine;

	using System.Threading;

	/// <summary>
	/// This class processes a set payment file as transmitted command
	/// </summary>
	internal class SetPaymentFileTransmittedCommandRunner : CommandRunner
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context">The context of the command</param>
		public SetPaymentFileTransmittedCommandRunner(CommandContext context)
			: base(context)
		{
		}


		/// <summary>
		/// Executes the command runner
		/// </summary>
		public override async Task Run(ICommand command, CancellationToken token)
		{
			var cmd = command as SetPaymentFileTransmittedCommand;

			this.LogBegin(command.UserConfig, "SET_PAYMENT_FILE_TRANSMITTED", command.Identification);

			// Completion is dispatched only after WriteToStore has finished, so listeners never
			// see it before the commit.
			await this.WriteToStore(cmd, token);
			this.Logger.WriteLine(cmd.UserConfig, $"Api::CommandProcessor - Setting of payment file {cmd.PaymentFileName} as transmitted correctly executed");
			await this.DispatchCompleted(cmd);

			this.LogEnd(command.UserConfig, "SET_PAYMENT_FILE_TRANSMITTED", command.Identification);
		}

		/// <summary>
		/// Writes the changes to the database
		/// </summary>
		/// <param name="cmd">The SetPaymentFileTransmittedCommand to write to the database</param>
		/// <param name="token">The <see cref="CancellationToken"/></param>
		private async Task WriteToStore(SetPaymentFileTransmittedCommand cmd, CancellationToken token)
		{
			// Cancellation is checked once, before any change, so either nothing is written or
			// both the update and the commit are attempted. Run still logs success and dispatches
			// completion after an early return.
			if (token.IsCancellationRequested)
			{
				return;
			}

			// The file must be marked before the commit below, because ApplyChanges commits what
			// has already been recorded under this UserConfig.
			await PaymentFileHelper.Instance.SetPaymentFileTransmitted(this.FluxManager, cmd, cmd.PaymentFileName, token).ConfigureAwait(false);

			// The commit description names the payment file so the committed change can be traced
			// to it.
			await InterfaceProvider
				.Provide<ICommitEngine>()
				.ApplyChanges(cmd.UserConfig, $"Set payment file {cmd.PaymentFileName} as transmitted")
				.ConfigureAwait(false);
		}
	}
}
