using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Commands.Helpers;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
    /// Processor for the “Create Payment” command.
    /// </summary>
	internal class CreatePaymentsCommandRunner : CommandRunner<CreatePaymentsCommand>
	{
		#region ICommandRunner Members
		/// <summary>
		/// Process the command, which can modify the engine and dispatch answers and reports as a result.
		/// </summary>
		/// <returns>A task handling the processing.</returns>
		public override async Task Run()
		{
			// ToList runs the lazy iterator now, so every payment is validated, reported and
			// stored before the commit below. Without it, nothing would be stored until the list
			// was first enumerated.
			List<string> validPayments = this.CreatePayments().ToList();

			//We store the new payments, no matter if some are bad or not. This way at least those
			//who are OK are stored, so the client doesn't have to send back the ones that are OK.
			await this.EngineProvider
				.Get<ICommitEngine>()
				.ApplyChanges(this.Command.UserConfig, "Add payments to the Pending queue")
				.ConfigureAwait(continueOnCapturedContext: false);

			// No valid-elements event is sent when every payment was rejected. Validation reports
			// were already dispatched one by one.
			if (validPayments.Count() > 0)
			{
				this.DispatchEvent(
					this.Command.Identification,
					new OperationValidElementsEvent(validPayments),
					this.Command.UserConfig);
			}

			this.Logger.WriteLine(
				this.Command.UserConfig,
				"Api::CommandProcessor - Creation of payments correctly executed");
		}
		#endregion

		/// <summary>
		/// Create the payments.
		/// </summary>
		/// <returns>The list of newly created payments which are valid</returns>
		IEnumerable<string> CreatePayments()
		{
			// Select is lazy, so each payment gets its type information just before it is
			// validated in the loop.
			var payments = this.Command.Payments.Select(p => p.AddTypeInformation());

			foreach (IAtomicPayment payment in payments)
			{
				// The store is attempted only when the report has no errors, because the condition
				// below short-circuits.
				var report = payment.Validate(this.Command.UserConfig);

				// One report event is sent for every payment, accepted or not.
				this.DispatchEvent(
					this.Command.Identification,
					new ValidationReportEvent(report),
					this.Command.UserConfig);

				// If the payment has no error and could be stored => Everything went fine
				if (report.Errors.Count() == 0 && payment.AddToStore(this.Command.UserConfig, this.EngineProvider))
				{
					// An identification is yielded only when validation passed and the engine
					// accepted the payment.
					yield return payment.Identification;
				}
				else
				{
					// This runs both when validation reported errors and when AddToStore returned
					// false.
					this.Logger.WriteLine(
					    this.Command.UserConfig,
						string.Format(
							CultureInfo.InvariantCulture,
							"Api::CommandProcessor - There were errors during the validation of the payment with id {0}",
							payment.Identification));
				}
			}
		}
	}
}
