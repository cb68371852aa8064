/*
 * Handles an abort command by marking the stored payment file as aborted for the command's payment
 * id and committing that change. It then logs success and dispatches completion, with begin and
 * end log entries around the whole run. The steps run in that order, so completion is dispatched
 * only after the commit call returns.
 */
namespace Quanotra.Payment.Api.Implementation.Commands
{
	using Quanotra.Payment.Api.Commands;
	using Quanotra.Payment.Api.Commands.Helpers;
	using Quanotra.Payment.Api.Configurations;
	using Quanotra.Payment.Api.Configurations.Stores;
	using Quanotra.Payment.Api.Implementation.Fluxes;
	using Quanotra.Payment.Api.Implementation.Logging;
	using Quanotra.Payment.Api.Implementation.Responses.Events;
	using Quanotra.Payment.Base;
	using Quanotra.Payment.Base.Extensions;
	using Quanotra.Payment.Engine;
	using Quanotra.Payment.Engine.Allocations;
	using Quanotra.Payment.Engine.Queues;
	using Quanotra.Payment.Storage;
	using Quanotra.Payment.Storage.Domains;
	using Quanotra.Payment.Xml.Sixml.V5;
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	internal class AbortCommandRunner
		: CommandRunner
	{
		public AbortCommandRunner(CommandContext context)
			: base(context)
		{

		}

		public override async Task Run(ICommand command, CancellationToken token)
		{
			var cmd = command as AbortCommand;

			this.LogBegin(command.UserConfig, $"ABORT", command.Identification);

			// If the token is already cancelled, WriteToStore writes nothing, yet this method
			// still goes on to log success and dispatch completion.
			await this.WriteToStore(cmd, token);

			this.Logger.WriteLine(
					cmd.UserConfig,
					$"Api::CommandProcessor - Aborting of payment with id {cmd.PaymentIdentification} correctly executed");

			await this.DispatchCompleted(cmd);

			this.LogEnd(command.UserConfig, $"ABORT", command.Identification);
		}

		private async Task WriteToStore(AbortCommand cmd, CancellationToken token)
		{
			if (!token.IsCancellationRequested)
			{
				// Used to set in storage that the payment file has been aborted.
				await Helpers.PaymentFileHelper.Instance.SetPaymentFileAbortedFromPaymentId(this.FluxManager, cmd, cmd.PaymentIdentification, token).ConfigureAwait(false);

				// Commits the pending changes, including the abort mark set just above, under a
				// description naming the payment id.
				await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(
						cmd.UserConfig,
						$"Aborting of payment with id {cmd.PaymentIdentification}").ConfigureAwait(false);
			}
		}
	}
}
