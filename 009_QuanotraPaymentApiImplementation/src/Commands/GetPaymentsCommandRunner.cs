/*
 * Answers a get-payments command by reading the payments with the requested status from the
 * payment queue and sending each one to the dispatcher as its own event. The events carry the
 * command's identification. Once they are sent, a success line is logged and a completion event is
 * dispatched.
 */
using System.Threading;
using System.Threading.Tasks;

using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Params;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Message;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Requests;
using Quanotra.Payment.Base.Responses;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Engine.Queues;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Implementation of <see cref="CommandRunner"/> for getting the payments having a given status
    /// </summary>
    internal class GetPaymentsCommandRunner : CommandRunner
    {
        public GetPaymentsCommandRunner(CommandContext context)
            :  base(context)
        {

        }


        public override async Task Run(ICommand command, CancellationToken token)
        {
            var cmd = command as GetPaymentsCommand;

            this.LogBegin(command.UserConfig, nameof(CommandType.GET_PAYMENTS), command.Identification);

            await this.DispatchPayments(cmd).ConfigureAwait(false);
            
            this.Logger.WriteLine(cmd.UserConfig, $"Api::CommandProcessor - Getting of {cmd.PaymentStatus} payments correctly executed");

            await this.DispatchCompleted(cmd);

            this.LogEnd(command.UserConfig, nameof(CommandType.GET_PAYMENTS), command.Identification);
        }



        private async Task DispatchPayments(GetPaymentsCommand cmd)
        {
            // The queue is resolved through InterfaceProvider on every call. An empty result sends
            // no payment events, but the command still logs success and completes.
            var payments = InterfaceProvider.Provide<IPaymentQueue>().GetPaymentsFromStatus(cmd.UserConfig, cmd.PaymentStatus);

            foreach (var payment in payments)
            {
                // Each dispatch is awaited before the next starts, so events go out in the order
                // the queue returned the payments, each paired with the requested status.
                await this.Dispatcher.DispatchEvent(cmd.Identification, new PaymentContentEvent(cmd.PaymentStatus, payment), cmd.UserConfig);
            }
        }
    }
}
