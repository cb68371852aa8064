/*
 * Turns a deserialized pain.002 v3 status report into IStatusReport objects, checked against the
 * payment file definition. That definition's Orders map an order id to its transaction ids.
 * HeaderParser applies a non-accepted group status to every order of the file. PaymentOrderParser
 * matches each reported order to the definition, and TransactionParser adds one report per
 * reported transaction and marks the order's unreported transactions as accepted. FieldsParser
 * flattens a transaction's original reference into "path: value" strings, and MergingExtensions
 * supplies the grouping that later merges reports of one payment. Most results are lazy LINQ
 * sequences, so exceptions surface only when they are enumerated.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Quanotra.Payment.Business.Implementation.StatusReport
{
    internal static class MergingExtensions
    {
        public static IEnumerable<IGrouping<string, IStatusReport>> GroupByPaymentId(this IEnumerable<IStatusReport> statusReports)
        {
            // Reports for the same payment, whether from group, order or transaction level, land
            // in one group, which StatusReportMerger fuses into a single report.
            return statusReports.GroupBy(statusReport => statusReport.PaymentIdentification);
        }

        public static IEnumerable<IStatusReportMessage> MakeDistinctMessages(this IEnumerable<IStatusReportMessage> messages)
        {
            // The anonymous key compares Code and Information by value, so messages with the same
            // pair collapse to the first one met, and first occurrences keep their input order.
            return messages.GroupBy(msg => new { msg.Code, msg.Information })
                .Select(g => g.First());
        }
    }

    internal static class FieldsParser
    {
        public static IEnumerable<string> ParseFields(this OriginalTransactionReference13 transaction)
        {
            // A null reference yields null rather than an empty list, and TransactionParser then
            // creates no report for that transaction.
            if (transaction != null)
            {
                var fields = new List<string>();
                // The root gets an empty name, so every collected path starts with a dot that
                // PostProcessField trims.
                ParseObjectProperties(transaction, "", fields);
                // Select is lazy: the post-processing runs each time the result is enumerated,
                // while the raw list is built only once, here.
                return fields.Select((field) => PostProcessField(field));
            }
            return null;
        }

        private static void ParseObjectProperties(object obj, string name, List<string> fields)
        {
            // Strings and decimals are leaves; collections are walked through their elements and
            // every other object through its properties recursively, so a cycle in the object
            // graph would not terminate.
            if (obj is string || obj is decimal) {
                // Invariant culture writes decimals with a dot, so 12.5 becomes "12.5" whatever
                // the user's locale.
                fields.Add(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", name, obj));
            } else if (obj is DateTime)
            {
                // An unset DateTime property holds default(DateTime), and it is left out rather
                // than written as a field.
                if((DateTime)obj != default(DateTime)) {
                    fields.Add(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", name, obj));
                }
            }
            else if (obj is System.Collections.IEnumerable)
            {
                foreach (var item in (System.Collections.IEnumerable)obj)
                {
                    if (item != null)
                    {
                        // Elements keep the collection's own name, so a list of two values gives
                        // two fields with the same path.
                        ParseObjectProperties(item, name, fields);
                    }
                }
            }
            else
            {
                // GetRuntimeProperties also returns non-public properties, and each non-null value
                // extends the path: name ".A" with property B gives ".A.B".
                var properties = obj.GetType().GetRuntimeProperties();

                foreach (var prop in properties)
                {
                    var val = prop.GetValue(obj);
                    if (val != null)
                    {
                        ParseObjectProperties(val, string.Format(CultureInfo.InvariantCulture, "{0}.{1}", name, prop.Name), fields);
                    }
                }
            }
        }

        private static string PostProcessField(string field)
        {
            // Example: ".A.Item.Value: 12.5" becomes "A.Item.Value: 12.5" after the trim, then
            // "A.Item: 12.5" without ".Value", then "A: 12.5" without ".Item". The replacements
            // apply anywhere in the string, values included.
            return field.TrimStart('.').Replace(".Value", "").Replace(".Item", "");
        }
    }

    internal static class HeaderParser
    {
        public static IEnumerable<IStatusReport> Parse(this OriginalGroupInformation20 group, IUserConfig config, IPaymentFileDefinition paymentFileDef)
        {
            if (group != null)
            {
                // The file id is a Guid taken from the original message id, and an empty Guid
                // result stops header reporting.
                var fileId = group.OrgnlMsgId.ExtractGuid();

                // An accepted group (ACCP) produces no header reports; only other group statuses
                // are applied to the whole file.
                if (fileId != default(Guid) && group.GrpSts != GroupStatus3Code.ACCP)
                {
                    // A null message list from the reason parser also ends in the empty list.
                    var statusReportMessages = group.StsRsnInf.Parse(config);

                    if (statusReportMessages != null)
                    {
                        // Every order in the definition gets reports built from the group status
                        // and the same messages, all keyed by the file id.
                        return paymentFileDef.Orders
                            .SelectMany((order) => order.Value.CreateStatusReports(fileId, group.GrpSts, statusReportMessages));
                    }
                }
            }
            return ParsingExtensions.EmptyStatusReportsList;
        }
    }

    internal static class TransactionParser
    {
        public static IEnumerable<IStatusReport> Parse(this PaymentTransactionInformation25[] transactions, IUserConfig config, Guid fileId, IEnumerable<string> orderDef)
        {
            if (transactions != null)
            {
                // Transactions of the order that the report does not name are treated as accepted.
                var acceptedStatusReports = transactions.GenerateAcceptedStatusReports(config, fileId, orderDef);
                var otherStatusReports = transactions
                    .Select((transaction) => transaction.Parse(config, fileId));

                return acceptedStatusReports.Concat(otherStatusReports);
            }
            return ParsingExtensions.EmptyStatusReportsList;
        }

        private static IEnumerable<IStatusReport> GenerateAcceptedStatusReports(this PaymentTransactionInformation25[] transactions, IUserConfig config, Guid fileId, IEnumerable<string> orderDef)
        {
            var reportedTransactionsId = transactions
                .Select((transaction) => transaction.OrgnlEndToEndId)
                .Where((id) => id != null);

            // Example: order ids {T1, T2, T3} and a report naming only T2 give Accepted reports
            // for T1 and T3, with no messages or fields. T2 is handled by Parse.
            return orderDef
                .Where(transactionId => !reportedTransactionsId.Contains(transactionId))
                .Select(transactionId =>
                    InterfaceProvider.Provide<IStatusReportFactory>()
                     .Create(fileId, transactionId, StatusReportTypes.Accepted, null, null));
        }

        /// <summary>
        /// Null is returned when the id or reference fields are missing.
        /// </summary>
        private static IStatusReport Parse(this PaymentTransactionInformation25 transaction, IUserConfig config, Guid fileId)
        {
            if (transaction.OrgnlEndToEndId != null)
            {
                InterfaceProvider.Provide<Storage.Log.ILogger>()
                .WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::StatusReport - Creating status report for transaction with id {0}", transaction.OrgnlEndToEndId));
                
                var statusReportMessages = transaction.StsRsnInf.Parse(config);
                if (statusReportMessages != null)
                {
                    var fields = transaction.OrgnlTxRef.ParseFields();
                    if (fields != null)
                    {
                        // Only ACWC maps to Changed and RJCT to Rejected. Any other status throws,
                        // and StatusReportParser wraps that in a ParsingException once the
                        // sequence is enumerated.
                        switch (transaction.TxSts)
                        {
                            case TransactionIndividualStatus3Code.ACWC:
                                return InterfaceProvider.Provide<IStatusReportFactory>()
                                    .Create(fileId, transaction.OrgnlEndToEndId, StatusReportTypes.Changed, statusReportMessages, fields);
                            case TransactionIndividualStatus3Code.RJCT:
                                return InterfaceProvider.Provide<IStatusReportFactory>()
                                    .Create(fileId, transaction.OrgnlEndToEndId, StatusReportTypes.Rejected, statusReportMessages, fields);
                            default:
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                                    "Status {0} not supported for statusReport creation", transaction.TxSts));
                        }
                    }
                }
            }
            return null;
        }
    }

    internal static class PaymentOrderParser
    {
        public static IEnumerable<IStatusReport> Parse(this OriginalPaymentInformation1[] paymentOrders,
            IUserConfig config, Guid fileId, IPaymentFileDefinition paymentFileDef)
        {
            if (paymentOrders != null)
            {
                return paymentOrders
                    .SelectMany((paymentOrder) =>
                    {
                        // The reported order id must hold a Guid whose 32-digit "N" form is a key
                        // of the definition's Orders; an order that fails either check is skipped.
                        var orderGuid = paymentOrder.OrgnlPmtInfId.ExtractGuid();
                        if (orderGuid != default(Guid))
                        {
                            var orderId = orderGuid.ToString("N");
                            if (paymentFileDef.Orders.Keys.Contains(orderId))
                            {
                                // The matching value is the list of transaction ids of that order.
                                return paymentOrder.Parse(config, fileId, paymentFileDef.Orders[orderId]);
                            }
                        }
                        return ParsingExtensions.EmptyStatusReportsList;
                    });
            }
            return ParsingExtensions.EmptyStatusReportsList;
        }

        private static IEnumerable<IStatusReport> Parse(this OriginalPaymentInformation1 paymentOrder,
            IUserConfig config, Guid fileId, IEnumerable<string> orderDef)
        {
            if (paymentOrder != null)
            {
                var orderId = paymentOrder.OrgnlPmtInfId.ExtractGuid();
         
                InterfaceProvider.Provide<Storage.Log.ILogger>()
                    .WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::StatusReport - Parsing of order with id {0}", orderId));

                // When the reason parser returns null, the whole order, its transactions included,
                // yields nothing.
                var statusReportMessages = paymentOrder.StsRsnInf.Parse(config);

                if (statusReportMessages != null)
                {
                    // Order-level reports come from CreateStatusReports over the order's
                    // transaction ids and PmtInfSts. Transaction-level reports follow, and the
                    // merger later combines both for the same payment.
                    var reports = orderDef.CreateStatusReports(fileId, paymentOrder.PmtInfSts,
                        statusReportMessages);

                    var results = paymentOrder.TxInfAndSts.Parse(config, fileId, orderDef);

                    return reports.Concat(results);
                }
            }
            return ParsingExtensions.EmptyStatusReportsList;
        }
    }
}
