/*
 * Holds the runners for creating, aborting and archiving an order and for removing payments from
 * one. Each Run awaits a private WriteToStore. WriteToStore returns early if cancellation was
 * already requested; otherwise it calls the payment engine for the operation, then
 * ICommitEngine.ApplyChanges with a message naming the order. After the write, Run may dispatch a
 * warning or an event through the base class, then logs success. That log line is written even
 * when cancellation skipped the write.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Exceptions;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class CreateOrderCommandRunner : CommandRunner<CreateOrderCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore()
                      .ConfigureAwait(false);

            // The account check runs after the order is stored. An unknown debtor IBAN therefore
            // only raises an UnsetAccount warning, and the created order is kept.
            if (!this.IbanExists(this.Command.DebtorIban))
            {
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.UnsetAccount, this.Command.DebtorIban);
            }

            Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Creation of order with id {this.Command.OrderId.ToString()} correctly executed");
        }

        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }
            
            // CreateOrder is synchronous and is not checked for a result. The ApplyChanges call
            // after it is what this runner awaits to persist the new order.
            this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().CreateOrder(this.Command.UserConfig, 
                                                                               this.Command.OrderId,
                                                                               this.Command.DebtorIban,
                                                                               this.Command.Title,
                                                                               this.Command.Text,
                                                                               this.Command.IsSalary,
                                                                               this.Command.BatchBooking,
                                                                               this.Command.AdviceMode);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Create order with id " + this.Command.OrderId)
                                     .ConfigureAwait(false);
        }

        /// <summary>
        /// Looks up account info for the given IBAN under the command's user configuration. Run
        /// passes the debtor IBAN here.
        /// </summary>
        private bool IbanExists(string iban)
        {
            return this.EngineProvider.Get<Engine.Account.IAccountInfoEngine>().AccountInfoExists(this.Command.UserConfig, iban);
        }
    }

    internal class AbortOrderCommandRunner : CommandRunner<AbortOrderCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore()
                      .ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Aborting of order with id {this.Command.OrderId.ToString()} correctly executed");
        }

        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            // The abort goes to the engine first, so the ApplyChanges that follows covers it.
            this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().AbortOrder(this.Command.UserConfig, this.Command.OrderId);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Aborting of order with id " + this.Command.OrderId)
                                     .ConfigureAwait(false);
        }
    }

    internal class ArchiveOrderCommandRunner : CommandRunner<ArchiveOrderCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore()
                      .ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Archiving of order with id {this.Command.OrderId.ToString()} correctly executed");
        }

        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }
            
            // The order is marked archived in the payment engine and then moved by the archive
            // engine. Both changes go into the single ApplyChanges below.
            this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().ArchiveOrder(this.Command.UserConfig, this.Command.OrderId);
            this.EngineProvider.Get<Engine.Payment.IArchiveEngine>().MoveOrderToArchive(this.Command.UserConfig, this.Command.OrderId);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Archive order with id " + this.Command.OrderId)
                                     .ConfigureAwait(false);
        }
    }

    internal class RemovePaymentsCommandRunner : CommandRunner<RemovePaymentsCommand>
    {
        public override async Task Run()
        {
            var removedPayments = await this.WriteToStore()
                                            .ConfigureAwait(false);
            
            // An OperationValidElementsEvent is dispatched only when at least one payment was
            // removed. The success line is logged either way.
            if (removedPayments.Count() > 0)
            {
                this.DispatchEvent(this.Command.Identification, new OperationValidElementsEvent(removedPayments), this.Command.UserConfig);
            }
            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Removing of payments from order with id {0} correctly executed",
                this.Command.OrderId.ToString());
        }

        private async Task<IEnumerable<string>> WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                // On cancellation an empty list is returned, so Run dispatches no event but still
                // logs success.
                return new List<string>();
            }

            var removedPayments = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>().RemovePayments(this.Command.UserConfig, this.Command.OrderId, this.Command.PaymentsIdentifications.ToArray());
            // Changes are committed only if the engine reports removals. For example, asking to
            // remove three IDs that match nothing returns zero entries, and ApplyChanges is not
            // called.
            if (removedPayments.Count() > 0)
            {
                await this.EngineProvider.Get<Engine.ICommitEngine>()
                                         .ApplyChanges(this.Command.UserConfig, $"Remove payments from order with id {this.Command.OrderId}")
                                         .ConfigureAwait(false);
            }
            return removedPayments;
        }
    }
}
