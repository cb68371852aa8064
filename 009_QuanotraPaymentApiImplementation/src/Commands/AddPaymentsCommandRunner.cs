/*
 * Adds payments to an order through the payment engine, commits the change, and then reports the
 * identifiers the engine returned as an OperationValidElementsEvent. Run awaits WriteToStore
 * first, so the event is dispatched only after the commit has finished. The log line is written
 * whether or not anything was added.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine.Payment;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class AddPaymentsCommandRunner : CommandRunner<AddPaymentsCommand>
    {
        public override async Task Run()
        {
            var validPayments = await WriteToStore().ConfigureAwait(false);

            // An empty result sends no event, whether it comes from cancellation or from the
            // engine returning no identifiers.
            if (validPayments.Count() > 0)
            {
                DispatchEvent(Command.Identification, new OperationValidElementsEvent(validPayments), Command.UserConfig);
            }

            Logger.WriteLine
            (
                Command.UserConfig,
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Adding of payments to order with id {0} correctly executed",
                    Command.OrderId.ToString()
                )
            );
        }

        async Task<IEnumerable<string>> WriteToStore()
        {
            if (!this.Token.IsCancellationRequested)
            {
                var paymentEngine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();

                var payments = paymentEngine.AddPayments
                (
                    Command.UserConfig,
                    Command.OrderId,
                    Command.PaymentsIdentifications.ToArray()
                );

                // The commit is skipped when the engine returns no identifiers, so a request that
                // adds nothing leaves no change record.
                if (payments.Count() > 0)
                {
                    await this.EngineProvider.Get<Engine.ICommitEngine>()
                        .ApplyChanges(Command.UserConfig, $"Add payments to order with id {Command.OrderId}")
                        .ConfigureAwait(false);
                }

                return payments;
            }

            // Cancellation before any engine call yields an empty list, which Run treats the same
            // as nothing added.
            return new List<string>();
        }
    }
}
