/*
 * Answers a status query for one payment by checking each payment status queue in turn for the
 * payment id. It dispatches a status event naming the first queue that holds the id, then logs and
 * dispatches completion. If no queue holds the id, no status event is sent, but completion still
 * is.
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
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	internal class GetPaymentStatusCommandRunner
		: CommandRunner
	{
		public GetPaymentStatusCommandRunner(CommandContext context)
			: base(context)
		{
		}

		public override async Task Run(ICommand command, CancellationToken token)
		{
			var cmd = command as GetPaymentStatusCommand;

			this.LogBegin(command.UserConfig, $"GET_PAYMENT_STATUS", command.Identification);

			await this.DispatchPaymentStatus(cmd).ConfigureAwait(false);
			
			this.Logger.WriteLine(
					cmd.UserConfig, 
					$"Api::CommandProcessor - Getting status of payment with id {cmd.PaymentIdentification} correctly executed");

			await this.DispatchCompleted(cmd);

			this.LogEnd(command.UserConfig, $"GET_PAYMENT_STATUS", command.Identification);
		}

		private async Task DispatchPaymentStatus(GetPaymentStatusCommand cmd)
		{
			var paymentQueue = InterfaceProvider.Provide<IPaymentQueue>();

			// Queues are checked in the declaration order of PaymentStatuses, so if an id were
			// present in two queues, the one declared earlier would be reported.
			var paymentStatusesName = Enum.GetNames(typeof(PaymentStatuses));

			for (int i = 0; i < paymentStatusesName.Length; i++)
			{
				// Each name is turned back into its PaymentStatuses value, which selects the queue
				// to look in.
				var queue = paymentStatusesName[i].ToEnum<PaymentStatuses>();

				if (paymentQueue.PaymentExists(cmd.UserConfig, queue, cmd.PaymentIdentification))
				{
					await this.Dispatcher.DispatchEvent(cmd.Identification, new Responses.PaymentsStatusEvent(queue, new List<string>() { cmd.PaymentIdentification }), cmd.UserConfig);
					// Stopping at the first match means at most one status event goes out per
					// query.
					break;
				}
			}
		}
	}
}
