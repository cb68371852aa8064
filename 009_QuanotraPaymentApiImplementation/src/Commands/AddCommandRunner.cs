using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Resources;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.User;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
	/// Process an add command that was received by the API.
	/// </summary>
	internal class AddCommandRunner
		: CommandRunner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddCommandRunner"/> class.
		/// </summary>
		/// <param name="context">The context of the command.</param>
		public AddCommandRunner(CommandContext context)
			: base(context)
		{ }

		/// <summary>
		/// Runs the specified command.
		/// </summary>
		/// <param name="command">The command to run.</param>
		/// <param name="token">Cancellation token.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public override async Task Run(ICommand command, CancellationToken token)
		{
			var addCommand = command as AddCommand;

			this.LogBegin(command.UserConfig, "ADD", command.Identification);

			// Validation must finish before anything is written to the queue or any payment event
			// is dispatched.
			if (await this.Validate(addCommand, addCommand.Payment))
			{
				//Notify the queue of the pending payment.
				await this.WriteToStore(addCommand, addCommand.Payment, token).ConfigureAwait(false);

				//Dispatch the event saying that something occured with the payment(Should be valid).
				await this.FluxManager.DispatchFluxEvent(
													addCommand.Identification,
													addCommand.UserConfig.Issuer,
													FluxTypes.Payment,
													new PaymentContentEvent(
															globalPaymentStatus: PaymentStatuses.PendingValidation,
															outputPayment: addCommand.Payment)
													);
				this.Logger.WriteLine(
									addCommand.UserConfig,
									String.Format("Api::CommandProcessor - Adding of payment with id {0} correctly executed", addCommand.Payment.Identification));

				//Dispatch the event that the couple request/response worked correctly.
				await this.DispatchCompleted(addCommand);
			}
			else
			{
				// The exception thrown below ends Run here, so neither DispatchCompleted nor
				// LogEnd runs for an invalid payment.
				this.Logger.WriteLine(
									addCommand.UserConfig,
									String.Format("Api::CommandProcessor - There were errors during the validation of the payment with id {0}", addCommand.Payment.Identification));

				// Throw an exception in order to put the original message into a false queue.
				throw new InvalidOperationException(
									ResourcesProvider.GetCommandStatusMsg(addCommand.UserConfig, "StatusValidationErrorsFound"));
			}

			// Reached only on the valid path.
			this.LogEnd(command.UserConfig, "ADD", command.Identification);
		}

		private async Task<bool> Validate(AddCommand cmd, IAtomicPayment payment)
		{
			//Validate the payment.
			var validator = InterfaceProvider.Provide<IPaymentValidator>();
			// The report is dispatched before its result is checked, so the sender receives it
			// whether the payment is valid or not.
			var validationReport = validator.Validate(cmd.UserConfig, cmd.PaymentType, payment);

			//Send the validation report to the sender.
			await this.Dispatcher.DispatchEvent(
								cmd.Identification,
								new ValidationReportEvent(validationReport),
								cmd.UserConfig);

			// A payment is accepted only when the report holds zero errors; a single error rejects
			// it.
			if (validationReport.Errors.Count() == 0)
			{
				return true;
			}
			return false;
		}

		private async Task WriteToStore(AddCommand cmd, IAtomicPayment payment, CancellationToken token)
		{
			// A cancelled token leaves the payment out of the queue and skips the commit, and the
			// caller dispatches no event.
			token.ThrowIfCancellationRequested();

			var queue = InterfaceProvider.Provide<IPaymentQueue>();

			//Keep typing information.
			var factory = InterfaceProvider.Provide<IPaymentTypeFactory>();
			// The queue stores the typed payment returned here, while the events in Run carry the
			// payment as it arrived in the command.
			payment = factory.AddTypeInformation(cmd.PaymentType, payment);

			// The payment identification is the queue key.
			queue.AddPayment(cmd.UserConfig, payment.Identification, payment);

			// Commit only after AddPayment, so the change being applied includes the queued
			// payment.
			await InterfaceProvider
							.Provide<ICommitEngine>()
							.ApplyChanges(cmd.UserConfig,
							String.Format("Adding of payment with id {0} to the Pending queue", payment.Identification)).ConfigureAwait(false);
		}
	}
}
