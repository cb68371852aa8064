/*
 * Imports a DTA file as an order. The parser turns the file into atomic payments. CreateDtaOrder
 * creates those payments in the engine, creates an order flagged as DTA, attaches the payments and
 * commits the order in the engine. AddToStore then records the raw file against the order and
 * awaits ApplyChanges. Finally, a warning is dispatched if no account info exists for the debtor
 * IBAN. CreateDtaOrder does not check the cancellation token; only AddToStore does.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Exceptions;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Dta;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Engine.Account;
using Quanotra.Payment.Model.Payment;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class ImportDtaOrderCommandRunner : CommandRunner<ImportDtaOrderCommand>
    {
        public override async Task Run()
        {
            // Parsing happens before any engine call, so a parse failure leaves the engine
            // untouched.
            var payments = InterfaceProvider.Provide<IDtaParser>().Parse(this.Command.UserConfig, this.Command.DtaFile);
            this.CreateDtaOrder(payments);
            await this.AddToStore()
                      .ConfigureAwait(false);
            // This check runs after the store update, so a missing account yields only an
            // UnsetAccount warning and the imported order stays stored.
            if (!this.IbanExists())
            {
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.UnsetAccount, this.Command.DebtorIban);
            }
            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Importing of dta payments correctly executed");
        }

        /// <summary>
        /// Payments are created first because AddPayments attaches existing payment IDs. Imported
        /// orders always have batch booking off and advice mode NoAdvice.
        /// </summary>
        private void CreateDtaOrder(IEnumerable<IAtomicPayment> payments)
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();
            foreach (var payment in payments)
            {
                // A false result from CreatePayment ends the import with DtaPaymentAlreadyExists.
                // Payments created earlier in this loop are not removed here, and no ApplyChanges
                // has run yet.
                if (!paymentEngine.CreatePayment(this.Command.UserConfig, payment.Identification, payment))
                {
                    throw new CommandOperationException("A payment having the same ID already exists and is not archived", CommandOperationException.Errors.DtaPaymentAlreadyExists);
                }
            }
            paymentEngine.CreateOrder(this.Command.UserConfig, this.Command.OrderId, this.Command.DebtorIban, this.Command.Title, this.Command.Text, this.Command.IsSalary, false, AdviceModes.NoAdvice);
            paymentEngine.SetOrderAsDta(this.Command.UserConfig, this.Command.OrderId);
            // AddPayments returns the IDs it attached. If their count differs from the parsed
            // count, for example 5 parsed but 4 attached, the import fails with
            // DtaPaymentDebtorIbanError before the order is committed.
            if (paymentEngine.AddPayments(this.Command.UserConfig, this.Command.OrderId, payments.Select(p => p.Identification).ToArray()).Count() != payments.Count())
            {
                throw new CommandOperationException("Some of the payments have an invalid debtor IBAN", CommandOperationException.Errors.DtaPaymentDebtorIbanError);
            }
            // Committing the order here happens inside the engine. Persisting it still waits for
            // ApplyChanges in AddToStore.
            paymentEngine.CommitOrder(this.Command.UserConfig, this.Command.OrderId);
        }

        private async Task AddToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            this.EngineProvider.Get<IRawPaymentFileEngine>()
                               .AddRawFile(this.Command.UserConfig, false, this.Command.OrderId, this.Command.DtaFile);
            await this.EngineProvider.Get<ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Import dta order with id " + this.Command.OrderId)
                                     .ConfigureAwait(false);
        }

        private bool IbanExists()
        {
            return this.EngineProvider.Get<IAccountInfoEngine>().AccountInfoExists(this.Command.UserConfig, this.Command.DebtorIban);
        }
    }
}
