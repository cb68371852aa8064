/*
 * Turns bank notification files into notification reports. The classified files are split into
 * camt.054 version 4, camt.054 version 2 and camt.053 version 4 documents and deserialized. Each
 * group goes to its own format parser, which yields pairs of an order message GUID and a payment
 * id. The pairs are then grouped by GUID into one report per message. The payment ids come either
 * from a transaction's end-to-end reference or from the order list that the payment file
 * definitions hold for its payment information id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Notification;
using Quanotra.Payment.Model.Notification;
using Quanotra.Payment.Model.Notification.Factories;

namespace Quanotra.Payment.Business.Implementation.Notification
{
    internal class NotificationParser : INotificationParser
    {
        /// <summary>
        /// The files argument must be a FileClassification instance, because its Definitions are
        /// passed to every format parser.
        /// </summary>
        public IEnumerable<INotificationReport> Parse(IUserConfig config, IFileClassification files)
        {
            try
            {
                // The version string picks which serializer each file is read with, so a camt.054
                // file is only deserialized as version 4 or version 2 if it was classified under
                // that version.
                var camt054v4Docs =
                    files.OfFormat(FileFormats.Camt054, "4")
                        .Select(file => XmlExtensions.DeserializeXmlFile<Resources.Camt054.V4.Document>(XmlSerializers.Instance.Camt054v4, file))
                        .ToList();

                var camt054v2Docs =
                    files.OfFormat(FileFormats.Camt054, "2")
                         .Select(file => XmlExtensions.DeserializeXmlFile<Resources.Camt054.V2.Document>(XmlSerializers.Instance.Camt054v2, file))
                         .ToList();

                var camt053 =
                    files.OfFormat(FileFormats.Camt053, "4")
                         .Select(file => XmlExtensions.DeserializeXmlFile<Resources.Camt053.V4.Document>(XmlSerializers.Instance.Camt053v4, file))
                         .ToList();

                // The parsers return iterators, so ToList runs the whole document walk here inside
                // the try block; any exception from a parser is therefore wrapped below rather
                // than surfacing later to the caller.
                var parsingResults =
                    new Parsers.NotificationCamt054v4Parser()
                            .Parse(config, camt054v4Docs, (files as FileClassification).Definitions)
                        .Concat(new Parsers.NotificationCamt054v2Parser()
                            .Parse(config, camt054v2Docs, (files as FileClassification).Definitions))
                        .Concat(new Parsers.NotificationCamt053v4Parser()
                            .Parse(config, camt053, (files as FileClassification).Definitions))
                        .ToList();

                var factory =
                    InterfaceProvider.Provide<INotificationReportFactory>();

                // Pairs (A,"p1"), (A,"p2") and (B,"p3") give two reports: A with ["p1","p2"] and B
                // with ["p3"]. Repeated ids within a group are kept.
                return
                    parsingResults
                        .GroupBy(payment => payment.Item1, payment => payment.Item2)
                        .Select(g => factory.Create(g.Key, g.ToList()))
                        .ToList();
            }
            catch (Exception e)
            {
                // Any failure, whether deserializing one file, parsing or creating a report, fails
                // the whole call, and the original exception is kept as the inner exception.
                throw new ParsingException("Some of the received notification files could not be processed", ParsingException.Errors.NotificationProcessingError, e);
            }
        }
    }
    
    namespace Parsers
    {
        internal static class NotificationExtensions
        {
            /// <summary>
            /// Resolves which payment ids a transaction reference points to. The method is an
            /// iterator, so nothing runs until the result is enumerated.
            /// </summary>
            public static IEnumerable<string> ExtractPaymentsIds(this IEnumerable<Model.Payment.IPaymentFileDefinition> definitions, string msgId, string pmtInfId, string endToEndId)
            {
                // Without both the message id and the payment information id nothing is yielded,
                // even when an end-to-end id is present.
                if (msgId == null || pmtInfId == null)
                    yield break;

                var orderId = msgId.ExtractGuid();

                if (endToEndId == null)
                {
                    // With no end-to-end id, the transaction stands for a whole payment
                    // information block, so every order listed under it is returned.
                    var isoOrderId = pmtInfId.ExtractGuid();
                    var targetedOrders = new List<string>();

                    try
                    {
                        // Definitions and order keys are compared as GUIDs in "N" format (32 hex
                        // digits, no hyphens). If no single definition or order matches, or the
                        // value is not a List<string>, the list stays empty and nothing is
                        // yielded.
                        targetedOrders = (List<string>) definitions.Single(def => def.Identification == orderId.ToString("N")).Orders.Single(order => order.Key == isoOrderId.ToString("N")).Value;
                    }
                    catch (Exception)
                    {
                    }

                    foreach (var order in targetedOrders)
                    {
                        yield return order;
                    }

                }
                else
                {
                    // An end-to-end id is taken as the payment id itself.
                    yield return endToEndId;
                }
            }
        }


        /// <summary>
        /// Walks a camt.054 version 2 document from notifications to entries, entry details and
        /// transactions, and yields a (message GUID, payment id) pair for each resolved payment.
        /// </summary>
        internal class NotificationCamt054v2Parser
        {
            public IEnumerable<Tuple<Guid, string>> Parse(IUserConfig config, IEnumerable<Resources.Camt054.V2.Document> documents, IEnumerable<Model.Payment.IPaymentFileDefinition> definitions)
            {
                if (documents == null)
                    return new List<Tuple<Guid, string>>();

                // Pairs whose value is null are dropped.
                return
                    documents
                        .SelectMany(doc => ParseDocument(config, doc, definitions ))
                        .Where(id => id != null)
                        .ToList();
            }

            private IEnumerable<Tuple<Guid, string>> ParseDocument(IUserConfig config, Resources.Camt054.V2.Document document, IEnumerable<Model.Payment.IPaymentFileDefinition> definitions)
            {
                // Each level of the walk returns an empty sequence when its collection is missing,
                // so partial documents yield no pairs instead of failing.
                if (document?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null)
                    return new List<Tuple<Guid, string>>();

                return document.BkToCstmrDbtCdtNtfctn.Ntfctn.SelectMany(ntfc => ParseNotification(config, ntfc, definitions));
            }

            private IEnumerable<Tuple<Guid, string>> ParseNotification(IUserConfig config, AccountNotification2 notification, IEnumerable<Model.Payment.IPaymentFileDefinition> definitions)
            {
                if (notification?.Ntry == null)
                    return new List<Tuple<Guid, string>>();

                return notification.Ntry.SelectMany(entry => ParseEntry(config, entry, definitions));
            }

            private IEnumerable<Tuple<Guid, string>> ParseEntry(IUserConfig config, ReportEntry2 entry, IEnumerable<Model.Payment.IPaymentFileDefinition> definitions)
            {
                if (entry?.NtryDtls == null)
                    return new List<Tuple<Guid, string>>();

                return entry.NtryDtls.SelectMany(entryDetails => ParseEntryDetails(config, entryDetails, definitions));
            }

            private IEnumerable<Tuple<Guid, string>> ParseEntryDetails(IUserConfig config, EntryDetails1 entryDetails, IEnumerable<Model.Payment.IPaymentFileDefinition> definitions)
            {
                if (entryDetails.TxDtls != null)
                {
                    foreach (var transaction in entryDetails.TxDtls)
                    {
                        // Transactions without references are skipped, because they carry no ids
                        // to match.
                        if (transaction.Refs != null)
                        {
                            var logger = InterfaceProvider.Provide<Storage.Log.ILogger>();

                            logger.WriteLine(config,
                                string.Format(CultureInfo.InvariantCulture,
                                    "Business::Bvr - Creating notification for transaction with id {0}",
                                    transaction.Refs.EndToEndId));

                            var messageId = transaction.Refs.MsgId.ExtractGuid();

                            // This is lazy, so building it before the empty-GUID check costs
                            // nothing when the transaction is skipped.
                            var paymentIds = definitions
                                .ExtractPaymentsIds(
                                    transaction.Refs?.MsgId,
                                    transaction.Refs?.PmtInfId,
                                    transaction.Refs?.EndToEndId);

                            // A message id that yields Guid.Empty cannot key a report, so the
                            // transaction is skipped after it has been logged.
                            if (messageId == Guid.Empty)
                            {
                                continue;
                            }

                            foreach (var id in paymentIds)
                            {
                                yield return new Tuple<Guid, string>(messageId, id);
                            }
                        }
                    }
                }
            }
        }
    }
}
