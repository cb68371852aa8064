/*
 * Handles an unrelease command by moving one payment back through the payment queue and committing
 * the change. It then sends a WaitingRelease status event on the issuer's payment status flux,
 * logs success and dispatches completion, with begin and end log entries around the whole run.
 */
namespace Quanotra.Payment.Api.Implementation.Commands
{
	using Quanotra.Payment.Api.Commands;
	using Quanotra.Payment.Api.Configurations;
	using Quanotra.Payment.Api.Configurations.Stores;
	using Quanotra.Payment.Api.Implementation.Fluxes;
	using Quanotra.Payment.Api.Implementation.Logging;
	using Quanotra.Payment.Api.Implementation.Responses;
	using Quanotra.Payment.Api.Implementation.Responses.Events;
	using Quanotra.Payment.Api.Responses;
	using Quanotra.Payment.Base;
	using Quanotra.Payment.Base.Extensions;
	using Quanotra.Payment.Engine;
	using Quanotra.Payment.Engine.Allocations;
	using Quanotra.Payment.Engine.Queues;
	using Quanotra.Payment.Storage;
	using Quanotra.Payment.Storage.Domains;
	using Quanotra.Payment.Xml.Sixml.V5;
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	internal class UnreleaseCommandRunner
		: CommandRunner
	{
		public UnreleaseCommandRunner(CommandContext context)
			: base(context)
		{
		}

		public override async Task Run(ICommand command, CancellationToken token)
		{
			var cmd = command as UnreleaseCommand;

			this.LogBegin(command.UserConfig, $"UNRELEASE", command.Identification);

			await this.WriteToStore(cmd, token).ConfigureAwait(false);
			// The status event goes out after WriteToStore, so listeners hear of WaitingRelease
			// once the change is committed. Cancellation before the write throws.
			await this.FluxManager.DispatchFluxEvent(cmd.Identification, cmd.UserConfig.Issuer, FluxTypes.PaymentStatuses, new Quanotra.Payment.Api.Implementation.Responses.PaymentsStatusEvent(PaymentStatuses.WaitingRelease, new List<string>() { cmd.PaymentIdentification }));

			this.Logger.WriteLine(
					cmd.UserConfig,
					$"Api::CommandProcessor - Unreleasing of payment with id {cmd.PaymentIdentification} correctly executed");

			// Completion goes out only after the status event dispatch has been awaited.
			await this.DispatchCompleted(cmd);

			this.LogEnd(command.UserConfig, $"UNRELEASE", command.Identification);
		}

		private async Task WriteToStore(UnreleaseCommand cmd, CancellationToken token)
		{
			// A cancelled token throws here, before any queue change, so Run stops and neither the
			// status event nor completion is dispatched.
			token.ThrowIfCancellationRequested();

			// The payment queue call takes a batch of ids, so this command wraps its single id in
			// a one-element array.
			InterfaceProvider.Provide<IPaymentQueue>().UnreleasePayments(cmd.UserConfig, new string[] { cmd.PaymentIdentification });

			// Commits the queue change under a description naming the payment id.
			await InterfaceProvider.Provide<ICommitEngine>().ApplyChanges(
					cmd.UserConfig,
					$"Unrelease payment with id {cmd.PaymentIdentification}").ConfigureAwait(false);
		}
	}
}
