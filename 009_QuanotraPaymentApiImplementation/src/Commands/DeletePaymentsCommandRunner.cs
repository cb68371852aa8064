/*
 * Deletes payments by identifier through the payment engine, commits when any were removed, and
 * dispatches the removed identifiers as an OperationValidElementsEvent. Unlike adding, the engine
 * call takes only the identifiers and no order id.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine.Payment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class DeletePaymentsCommandRunner : CommandRunner<DeletePaymentsCommand>
    {
        public override async Task Run()
        {
            var deletedPayments = await WriteToStore().ConfigureAwait(false);

            // Nothing is dispatched when cancellation or the engine left the result empty; the log
            // line below is written either way.
            if (deletedPayments.Count() > 0)
            {
                DispatchEvent(Command.Identification, new OperationValidElementsEvent(deletedPayments), Command.UserConfig);
            }

            Logger.WriteLine(Command.UserConfig, $"Api::CommandProcessor - Deletion of payments correctly executed");
        }

        async Task<IEnumerable<string>> WriteToStore()
        {
            if (!this.Token.IsCancellationRequested)
            {
                var paymentEngine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();

                var payments = paymentEngine.DeletePayments
                (
                    Command.UserConfig,
                    Command.PaymentsIdentifications.ToArray()
                );

                // An empty result skips the commit, so a deletion that removes nothing creates no
                // change record.
                if (payments.Count() > 0)
                {
                    await this.EngineProvider.Get<Engine.ICommitEngine>()
                        .ApplyChanges(Command.UserConfig, "Remove payments from the Pending queue")
                        .ConfigureAwait(false);
                }

                return payments;
            }

            // Returned when cancelled before the engine is touched, so no payments are removed.
            return new List<string>();
        }
    }
}
