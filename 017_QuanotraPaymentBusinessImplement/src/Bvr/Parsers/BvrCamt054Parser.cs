/*
 * Flattens camt.054 notification documents into BVR notification objects by walking document →
 * notification → entry → entry details → transaction details with nested SelectMany calls. Each
 * level returns an empty list when its child collection is null, so a missing branch contributes
 * nothing rather than stopping the walk. Entry-level values such as booking date, value date,
 * reversal flag and the client BVR number are computed once per entry and passed down to every
 * transaction under it. Each transaction becomes at most one notification, and null results are
 * filtered out at the top.
 */
using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Payment.Business.Utils;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Bvr.Parsers
{
    internal class BvrCamt054Parser
    {
        /// <summary>
        /// A null document collection yields an empty list; otherwise every document is expanded
        /// and the result is materialised with ToList, so all nested lazy queries and their
        /// factory, logger and generator calls run here, once.
        /// </summary>
        public IEnumerable<IBvrNotification> Parse(
            IUserConfig config,
            IEnumerable<Document> documents
        )
        {
            return documents == null
                ? new List<IBvrNotification>()
                : documents
                    .SelectMany(doc => ParseDocument(config, doc))
                    .Where(bvr => bvr is object)
                    .ToList();
        }

        private IEnumerable<IBvrNotification> ParseDocument(IUserConfig config, Document document)
        {
            // Guards the whole path, so the null-conditional chain below always reaches a non-null
            // notification array.
            if (document?.BkToCstmrDbtCdtNtfctn?.Ntfctn is null)
            {
                return new List<IBvrNotification>();
            }

            return document
                ?
                .BkToCstmrDbtCdtNtfctn
                ?
                .Ntfctn
                ?
                .SelectMany(ntfc => ParseNotification(config, ntfc));
        }

        private IEnumerable<IBvrNotification> ParseNotification(
            IUserConfig config,
            AccountNotification7 notification
        )
        {
            // An account notification with no entries adds nothing to the flattened result.
            if (notification?.Ntry is null)
            {
                return new List<IBvrNotification>();
            }

            return notification
                ?
                .Ntry
                ?
                .SelectMany(entry => ParseEntry(config, entry));
        }

        private IEnumerable<IBvrNotification> ParseEntry(
            IUserConfig config,
            ReportEntry4 entry
        )
        {
            if (entry?.NtryDtls is null)
            {
                return new List<IBvrNotification>();
            }

            // The booking date is passed as the processing date and the value date as the
            // comptabilisation date.
            var processingDate = entry?.BookgDt?.Item;
            var comptabilisationDate = entry?.ValDt?.Item;
            // The client BVR number is generated from the entry reference once and shared by every
            // transaction detail of this entry; ExtractIdentification and the debit check below
            // both depend on whether it is null.
            var clientBvrNumber = InterfaceProvider
                .Provide<IFinanceUtilsFactory>()
                .CreatePostalAccountUtils()
                .Generate(entry?.NtryRef);
            var reversalIndicator = entry?.RvslInd;

            return entry
                ?
                .NtryDtls
                ?
                .SelectMany(
                    entryDetails =>
                        ParseEntryDetails(
                            config,
                            entryDetails,
                            clientBvrNumber,
                            reversalIndicator,
                            comptabilisationDate,
                            processingDate
                        )
                );
        }

        private IEnumerable<IBvrNotification> ParseEntryDetails(
            IUserConfig config,
            EntryDetails3 entryDetails,
            string clientBvrNumber,
            bool? reversalIndicator,
            System.DateTime? comptabilisationDate,
            System.DateTime? processingDate
        )
        {
            // Entry details without transactions add nothing to the flattened result.
            if (entryDetails?.TxDtls is null)
            {
                return new List<IBvrNotification>();
            }

            return entryDetails
                ?
                .TxDtls
                ?
                .Where(transactionDetails => transactionDetails.Refs != null)
                .Select(
                    transactionDetails =>
                        ParseTransactionDetails(
                            config,
                            transactionDetails,
                            clientBvrNumber,
                            reversalIndicator,
                            comptabilisationDate,
                            processingDate
                        )
                );
        }

        private IBvrNotification ParseTransactionDetails(
            IUserConfig config,
            EntryTransaction4 details,
            string clientBvrNumber,
            bool? reversalIndicator,
            System.DateTime? comptabilisationDate,
            System.DateTime? processingDate
        )
        {
            // With a client BVR number the identification is the first proprietary reference
            // joined to the account servicer reference, which can be an empty but non-null string;
            // without one it is the account servicer reference cut to 23 characters.
            var identification = details?.Refs?.ExtractIdentification(clientBvrNumber);
            var transactionCode = details?.Refs?.Prtry?[0]
                ?.Tp
                ?.ExtractTransactionCode();

            // A null identification skips all further extraction and the transaction is dropped
            // without logging.
            if (identification != null)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteLine(
                        config,
                        $"Business::Bvr - Creating bvr notification for transaction with id {identification}"
                    );

                var transactionFamilyCode = details?.BkTxCd?.Domn?.Fmly?.SubFmlyCd;
                var isCredit = (details?.CdtDbtInd == CreditDebitCode.CRDT);
                var bvrReferenceNumber = details
                    ?
                    .RmtInf
                    ?
                    .Strd
                    ?
                    .ExtractBvrReferenceNumber();
                var amountCurrency = details?.Amt?.Ccy;
                // A missing amount becomes 0.00 rather than null, so the factory always receives a
                // value.
                var amount = details?.Amt?.Value ?? 0.00M;
                var acquisitionDate = details?.RltdDts?.AccptncDtTm;
                // A rejection code found in the structured remittance text wins; the unstructured
                // lines are only searched when none is found there.
                var rejectionCode = details
                    ?
                    .RmtInf
                    ?
                    .Strd
                    ?
                    .ExtractRejectionCode()
                    ?? details?.RmtInf?.Ustrd?.ExtractRejectionCode();
                // Charges take their own currency when a total charges amount exists, otherwise
                // the transaction currency, while the charges value itself stays null in that
                // case.
                var chargesCurrency = details?.Chrgs?.TtlChrgsAndTaxAmt != null
                    ? details.Chrgs.TtlChrgsAndTaxAmt.Ccy
                    : amountCurrency;
                var charges = details?.Chrgs?.TtlChrgsAndTaxAmt?.Value;
                var debtor = details?.ExtractDebtor();
                var creditor = details?.ExtractCreditor();

                // Credits are always kept; a debit is kept only when both the client BVR number
                // and the BVR reference are present, e.g. a debit with a reference but no client
                // number returns null.
                if (!isCredit && (clientBvrNumber == null || bvrReferenceNumber == null))
                {
                    return null;
                }
                var notification = InterfaceProvider
                        .Provide<IBvrNotificationFactory>()
                        .Create(
                            identification,
                            transactionCode,
                            transactionFamilyCode,
                            isCredit,
                            reversalIndicator,
                            clientBvrNumber,
                            bvrReferenceNumber,
                            amountCurrency,
                            amount,
                            debtor,
                            creditor,
                            acquisitionDate,
                            processingDate,
                            comptabilisationDate,
                            rejectionCode,
                            chargesCurrency,
                            charges
                );

                // The factory's notification is passed through V11Generator.GenerateLine with the
                // caller's config, and that method's result is what the parser returns.
                return new V11Generator().GenerateLine(config, notification);
            }

            return null;
        }
    }
}
