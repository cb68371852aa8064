/*
 * Flattens camt.053 documents into BVR notifications by walking document, statements, entries,
 * entry details and transaction details through nested SelectMany calls. At each level a null
 * child collection yields an empty list, so missing branches add nothing. Booking date, value
 * date, a client BVR number generated from the entry reference, and the reversal flag are computed
 * once per entry and handed to every transaction under it. A transaction becomes a notification
 * only when it has an identification and is either a credit or carries both a client BVR number
 * and a reference number. Each notification is passed through V11Generator.GenerateLine, and null
 * results are filtered out at the detail level and again at the top.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Business.Utils;

namespace Quanotra.Payment.Business.Implementation.Bvr.Parsers
{
    internal class BvrCamt053Parser
    {
        /// <summary>
        /// A null sequence gives an empty list, and ToList forces the lazy chains below, so all
        /// parsing, logging and V11 generation happens during this call rather than on later
        /// enumeration.
        /// </summary>
        public IEnumerable<IBvrNotification> Parse(IUserConfig config, IEnumerable<Document> documents)
        {
            if (documents == null)
            {
                return new List<IBvrNotification>();
            }

            return documents
                .SelectMany(doc => this.ParseDocument(config, doc))
                .Where(bvr => bvr != null)
                .ToList();
        }

        private IEnumerable<IBvrNotification> ParseDocument(IUserConfig config, Document document)
        {
            if (document?.BkToCstmrStmt?.Stmt == null)
            {
                return new List<IBvrNotification>();
            }

            // After the guard above, Stmt is known to be non-null here, and the SelectMany result
            // stays lazy until Parse materializes it.
            return document?
                .BkToCstmrStmt?
                .Stmt?
                .SelectMany(statement => this.ParseNotification(config, statement));
        }

        private IEnumerable<IBvrNotification> ParseNotification(IUserConfig config, AccountStatement4 statement)
        {
            if (statement?.Ntry == null)
            {
                return new List<IBvrNotification>();
            }

            return statement?
                .Ntry?
                .SelectMany(entry => this.ParseEntry(config, entry));
        }

        private IEnumerable<IBvrNotification> ParseEntry(IUserConfig config, ReportEntry4 entry)
        {
            if (entry?.NtryDtls == null)
            {
                return new List<IBvrNotification>();
            }

            // Booking date becomes the processing date and value date becomes the comptabilisation
            // date; both may be null and are passed unchanged to every transaction of this entry.
            DateTime? processingDate = entry?.BookgDt?.Item;
            DateTime? comptabilisationDate = entry?.ValDt?.Item;

            // The factory and postal account utilities are resolved once per entry, so the client
            // BVR number generated from NtryRef is shared by all transaction details beneath it.
            var financeUtilsFactory = InterfaceProvider.Provide<IFinanceUtilsFactory>();

            var postalAccountUtils = financeUtilsFactory.CreatePostalAccountUtils();
            string clientBvrNumber = postalAccountUtils.Generate(entry?.NtryRef);

            bool? reversalIndicator = entry?.RvslInd;

            return entry?.NtryDtls?.SelectMany(
                entryDetails => this.ParseEntryDetails(
                    config,
                    entryDetails,
                    clientBvrNumber,
                    reversalIndicator,
                    comptabilisationDate,
                    processingDate));
        }

        private IEnumerable<IBvrNotification> ParseEntryDetails(
            IUserConfig config,
            EntryDetails3 entryDetails,
            string clientBvrNumber,
            bool? reversalIndicator,
            DateTime? comptabilisationDate,
            DateTime? processingDate)
        {
            // Transaction details without Refs are skipped before parsing, because the
            // identification is extracted from Refs.
            if (entryDetails?.TxDtls == null)
            {
                return new List<IBvrNotification>();
            }

            return entryDetails?
                .TxDtls?
                .Where(transactionDetails => transactionDetails.Refs != null)
                .Select(
                    transactionDetails => this.ParseTransactionDetails(
                        config,
                        transactionDetails,
                        clientBvrNumber,
                        reversalIndicator,
                        comptabilisationDate,
                        processingDate))
                .Where(bvr => bvr != null);
        }

        private IBvrNotification ParseTransactionDetails(
            IUserConfig config,
            EntryTransaction4 details,
            string clientBvrNumber,
            bool? reversalIndicator,
            DateTime? comptabilisationDate,
            DateTime? processingDate)
        {
            // A null id means no notification is built and the method returns null.
            string id = details?.Refs?.ExtractIdentification(clientBvrNumber);

            // Only the first proprietary reference is read to obtain the transaction code.
            string transactionCode = details?
                .Refs?
                .Prtry?[0]?
                .Tp?
                .ExtractTransactionCode();

            if (id != null)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::Bvr - Creating bvr notification for transaction with id {0}", id));

                // Il y a un faux crédit si on a un débit avec un numéro valide
                string bankTransactionCode = details?.BkTxCd?.Domn?.Fmly?.SubFmlyCd;
                // Only an explicit CRDT indicator counts as a credit; a missing indicator or a
                // debit gives false.
                bool isCredit = details?.CdtDbtInd == CreditDebitCode.CRDT;

                string bvrReferenceNumber = details?
                    .RmtInf?
                    .Strd?
                    .ExtractBvrReferenceNumber();

                string amountCurrency = details?.Amt?.Ccy;
                decimal? amount = details?.Amt?.Value;

                DateTime? submissionDate = details?.RltdDts?.AccptncDtTm;

                // The structured remittance information is tried first, and the unstructured one
                // is used only when that yields null.
                string rejectionCode =
                    details?.RmtInf?.Strd?.ExtractRejectionCode() ??
                    details?.RmtInf?.Ustrd?.ExtractRejectionCode();

                // Without a total charges amount, the costs currency falls back to the amount
                // currency, while costAmount stays null.
                string costsCurrency = details?.Chrgs?.TtlChrgsAndTaxAmt != null ? details?.Chrgs?.TtlChrgsAndTaxAmt?.Ccy : amountCurrency;
                decimal? costAmount = details?.Chrgs?.TtlChrgsAndTaxAmt?.Value;

                var debtor = details?.ExtractDebtor();
                var creditor = details?.ExtractCreditor();

                // Credits are always kept; a debit is kept only when both the client BVR number
                // and the reference number are present, e.g. a debit with a client number but no
                // reference returns null.
                if (isCredit || (clientBvrNumber != null && bvrReferenceNumber != null))
                {
                    // A missing amount is passed to the factory as 0.00.
                    var bvr = InterfaceProvider
                        .Provide<IBvrNotificationFactory>()
                        .Create(
                            id,
                            transactionCode,
                            bankTransactionCode,
                            isCredit,
                            reversalIndicator,
                            clientBvrNumber,
                            bvrReferenceNumber,
                            amountCurrency,
                            amount ?? 0.00M,
                            debtor,
                            creditor,
                            submissionDate,
                            processingDate,
                            comptabilisationDate,
                            rejectionCode,
                            costsCurrency,
                            costAmount);

                    // The method returns the result of GenerateLine, not the factory object
                    // itself; a null result is filtered out by the callers.
                    return new V11Generator().GenerateLine(config, bvr);
                }
            }

            return null;
        }
    }
}
