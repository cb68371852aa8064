/*
 * Updates an order's title, text, salary flag, batch-booking flag and advice mode, then commits.
 * Run awaits WriteToStore and logs success with the order id. WriteToStore does nothing when
 * cancellation was already requested; otherwise it calls ModifyOrder with all five values from the
 * command and applies the changes with a message naming the order.
 */
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using System.Globalization;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class ModifyOrderInfoCommandRunner
        : CommandRunner<ModifyOrderInfoCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore();

            Logger.WriteLine(
                this.Command.UserConfig,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Modification of order with id {0} correctly executed",
                    this.Command.OrderId.ToString()));
        }

        private async Task WriteToStore()
        {
            if (!this.Token.IsCancellationRequested)
            {
                var paymentEngine = EngineProvider.Get<IPaymentEngine>();
                // All five values are passed together on every call, so each of them is written as
                // the command holds it.
                paymentEngine.ModifyOrder(
                    this.Command.UserConfig,
                    this.Command.OrderId,
                    this.Command.Title,
                    this.Command.Text,
                    this.Command.IsSalary,
                    this.Command.BatchBooking,
                    this.Command.AdviceMode);

                await EngineProvider.Get<ICommitEngine>().ApplyChanges(
                    this.Command.UserConfig,
                    string.Format(CultureInfo.InvariantCulture, "Modification of order with id {0}", this.Command.OrderId.ToString()))
                    .ConfigureAwait(false);
            }
        }
    }
}
