/*
 * Imports payments into orders. Each payment gets type information, is validated and has its
 * report sent as an event. It is kept only if it has a debtor IBAN, no errors, and AddToStore
 * succeeds. Kept payments are grouped by normalized debtor IBAN, and one order per group is
 * created, filled and committed, with a warning when no account info exists for that IBAN. Changes
 * are applied once at the end unless cancelled, and the accepted payment ids go out in one
 * valid-elements event.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Commands.Helpers;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Account;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Model.Payment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Responsible for launching a ImportPaymentsCommand on the api
    /// </summary>
    internal class ImportPaymentsCommandRunner : CommandRunner<ImportPaymentsCommand>
    {
        /// <summary>
        /// Executes the command itself and dispatches information about the status of the request
        /// </summary>
        public async override Task Run()
        {
            // ToList runs the lazy CreatePayments iterator fully, once. Without it, the Count and
            // the foreach in CreateOrders would each rerun it, repeating validation events and
            // store additions.
            var payments = CreatePayments().ToList();
            // With no kept payments there are no orders, yet progress still reaches 1/1,
            // ApplyChanges still runs and no valid-elements event is sent.
            var importedPayments = CreateOrders(payments);

            // If the token is cancelled by now nothing is applied, though the orders were already
            // committed and the valid-elements event is still sent.
            await ApplyChanges().ConfigureAwait(false);

            // If there were at least one valid payment, dispatch the valid elements event
            if (importedPayments.Count() > 0)
            {
                this.DispatchEvent(this.Command.Identification, new OperationValidElementsEvent(importedPayments), this.Command.UserConfig);
            }
            this.Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Importing of dta payments correctly executed");
        }

        private IEnumerable<IAtomicPayment> CreatePayments()
        {
            foreach (var payment in this.Command.Payments.Select(p => p.AddTypeInformation()))
            {
                var report = payment.Validate(this.Command.UserConfig);
                this.DispatchEvent(this.Command.Identification, new ValidationReportEvent(report), this.Command.UserConfig);

                // The IBAN test comes first, so the grouping can later dereference
                // Debtor.Account.Iban without a null check. The && also keeps AddToStore from
                // running for payments with errors.
                if (!String.IsNullOrWhiteSpace(payment.Debtor?.Account?.Iban) && report.Errors.Count() == 0 &&
                    payment.AddToStore(this.Command.UserConfig, this.EngineProvider))
                {
                    yield return payment;
                }
                else
                {
                    this.Logger.WriteLine(this.Command.UserConfig, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Api::CommandProcessor - There were errors during the validation of the payment with id {0}", payment.Identification));
                }
            }
        }

        /// <summary>
        /// Creates an order for each debtor iban
        /// </summary>
        /// <returns>A list of the valid payments</returns>
        private IEnumerable<String> CreateOrders(IEnumerable<IAtomicPayment> payments)
        {
            var validElementsIds = new List<String>();
            // The key is upper-cased with spaces stripped, so "ab 12" and "AB12" land in one order
            // keyed "AB12".
            var paymentOrders = payments.GroupBy(p => p.Debtor.Account.Iban.ToUpper().Replace(" ", "")).Select(g => g);
            // One step per order plus the one dispatched just below: two debtor IBANs give a total
            // of 3 and progress 1/3 before any order is made.
            this.Completion.SetTotalOperations(1 + paymentOrders.Count());
            this.Completion.DispatchProgression();

            foreach (var paymentOrder in paymentOrders)
            {
                var orderId = this.CreateOrder(paymentOrder);
                // Only ids returned by the engine's AddPayments count as imported.
                validElementsIds.AddRange(this.AddPayments(orderId, paymentOrder));

                // Checked with the normalized key, and the warning carries that same key.
                if (!this.IbanExists(paymentOrder.Key))
                {
                    this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, Api.Responses.Codes.WarningCodes.UnsetAccount, paymentOrder.Key);
                }

                this.Completion.DispatchProgression();
            }

            return validElementsIds;
        }

        private Guid CreateOrder(IGrouping<String, IAtomicPayment> payments)
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();

            var orderId = Guid.NewGuid();
            // French reference text with today's local date and the account title, or the IBAN
            // when no account info exists.
            var refText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Ordre du {0} pour {1}", DateTime.Now.ToString("dd.MM.yyyy"), this.GetIbanTitle(payments.Key));

            paymentEngine.CreateOrder(this.Command.UserConfig, orderId, payments.Key, refText, "", this.Command.IsSalary, this.Command.BatchBooking, this.Command.AdviceMode);
            return orderId;
        }

        private IEnumerable<String> AddPayments(Guid orderId, IGrouping<String, IAtomicPayment> payments)
        {
            var paymentEngine = this.EngineProvider.Get<IPaymentEngine>();
            var validPaymentsIds = paymentEngine.AddPayments(this.Command.UserConfig, orderId, payments.Select(p => p.Identification).ToArray());
            // Each order is committed right after its payments are added, before the single
            // ApplyChanges in Run.
            paymentEngine.CommitOrder(this.Command.UserConfig, orderId);
            return validPaymentsIds;
        }

        private async Task ApplyChanges()
        {
            if (!Token.IsCancellationRequested)
            {
                await this.EngineProvider.Get<ICommitEngine>().ApplyChanges(this.Command.UserConfig, "Import payments").ConfigureAwait(false);
            }
        }

        private bool IbanExists(String iban)
        {
            return this.EngineProvider.Get<IAccountInfoEngine>().AccountInfoExists(this.Command.UserConfig, iban);
        }

        private String GetIbanTitle(String iban)
        {
            return this.IbanExists(iban) ? this.EngineProvider.Get<IAccountInfoEngine>().GetAccountInfo(this.Command.UserConfig, iban).Title : iban;
        }
    }
}
