/*
 * Streams an order's payments to the caller, grouped by status, with progress reporting.
 * DispatchPayments makes two passes over the members of the payment status enum. The first pass
 * sums the per-status counts and sets the progress total. The second reads each status's payments
 * as an observable and sends them in chunks as PaymentsContentEvents tagged with that status.
 * FromArchive set to true switches both passes to the archive engine alone; null or false uses the
 * live payment engine.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetOrderPaymentsCommandRunner : CommandRunner<GetOrderPaymentsCommand>
    {
        public override async Task Run()
        {
            await DispatchPayments().ConfigureAwait(false);

            Logger.WriteLine
            (
                Command.UserConfig,
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Getting of payments from order with id {0} correctly executed",
                    Command.OrderId.ToString()
                )
            );
        }

        async Task DispatchPayments()
        {
            var engine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();
            var archive = this.EngineProvider.Get<Engine.Payment.IArchiveEngine>();

            // Example: if the only statuses were Pending, Released and Executed with 3, 5 and 2
            // payments, Pending is skipped and the total set below is 7.
            var count = 0;

            // A range given with the command replaces the default from Completion and is passed to
            // every ChunkifyAndDispatchProgression call below.
            var range = Command.Range != null ? Command.Range.Value : Completion.DefaultRetrievingItemsRange;

            // The first pass only counts, so the progress total is set before any chunk is sent.
            // Pending payments (not an order folder) are skipped in both passes.
            foreach (var statusName in Enum.GetNames(typeof(Engine.Payment.PaymentStatuses)))
            {
                // Enum.GetNames lists names in the order of their underlying values, and each name
                // is converted back to a status value here.
                var paymentStatus = statusName.ToEnum<Engine.Payment.PaymentStatuses>();

                if (paymentStatus != Engine.Payment.PaymentStatuses.Pending)
                {
                    if (Command.FromArchive != null)
                    {
                        if (Command.FromArchive.Value == true)
                        {
                            count += archive.GetPaymentsFromOrderCount
                            (
                                Command.UserConfig,
                                Command.OrderId,
                                paymentStatus
                            );
                            // The continue skips the live engine count, so an archive request
                            // never adds live counts.
                            continue; // Because we want to count only the archive
                        }
                    }

                    count += engine.GetPaymentsFromOrderCount
                    (
                        Command.UserConfig,
                        Command.OrderId,
                        paymentStatus
                    );
                }
            }

            // The total is set once, before the second pass, so progress from the first chunk is
            // measured against the full total.
            Completion.SetTotalOperations(count);

            foreach (var statusName in Enum.GetNames(typeof(Engine.Payment.PaymentStatuses)))
            {
                var paymentStatus = statusName.ToEnum<Engine.Payment.PaymentStatuses>();
                if (paymentStatus != Engine.Payment.PaymentStatuses.Pending)
                {
                    if (Command.FromArchive != null)
                    {
                        if (Command.FromArchive.Value == true)
                        {
                            await archive.GetPaymentsFromOrder
                            (
                                Command.UserConfig,
                                Command.OrderId,
                                paymentStatus
                            )
                            .ChunkifyAndDispatchProgression(Completion, chunk =>
                            {
                                // paymentStatus is declared inside the loop body, so each callback
                                // tags its chunks with the status of its own iteration.
                                DispatchEvent(Command.Identification, new PaymentsContentEvent(paymentStatus, chunk), Command.UserConfig);
                            }, Token, range)
                            .ConfigureAwait(false);
                            // As in the counting pass, an archive request never reads from the
                            // live engine.
                            continue;
                        }
                    }

                    await engine.GetPaymentsFromOrder
                    (
                        Command.UserConfig,
                        Command.OrderId,
                        paymentStatus
                    )
                    .ChunkifyAndDispatchProgression(Completion, chunk =>
                    {
                        DispatchEvent(Command.Identification, new PaymentsContentEvent(paymentStatus, chunk), Command.UserConfig);
                    }, Token, range)
                    .ConfigureAwait(false);
                }
            }
        }
    }
}
