/*
 * Turns a direct-debit order into an XML document. Transactions are grouped by collection date,
 * currency and local instrument, and each group becomes one payment-info element generated by
 * PaymentInfoGenerator. A GrpHdr built from the same groups goes first, and both sit inside
 * Document/CstmrDrctDbtInitn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Gardemex.Tools.Billing.DebitDirect.Engine.Model;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Generation
{
    static class FileGenerator
    {
        public static DebitDirectFile GenerateFile(
            this DebitDirectOrder order,
            string fileName)
        {
            var document = GenerateXDocument(
                SplitIntoPaymentInfos(order),
                order.Identification,
                order.ChargesAccountId,
                order.ChargesType,
                order.Creditor);

            return new DebitDirectFile(fileName, document);
        }

        /// <summary>
        /// Transactions land in the same group when their PaymentInfoKey values are equal. The
        /// query is deferred, so each consumer enumerates order.Transactions again.
        /// </summary>
        static IEnumerable<IGrouping<PaymentInfoKey, AtomicDebitDirect>> SplitIntoPaymentInfos (
            this DebitDirectOrder order)
        {
            return from transaction in order.Transactions
                   group transaction by new PaymentInfoKey(
                       transaction.RequestedCollectionDate,
                       transaction.Currency,
                       transaction.LocalInstrument)
                   into grouping
                   select grouping;
        }

        /// <summary>
        /// The header and the payment infos come from the same grouped sequence, so NbOfTxs and
        /// CtrlSum cover exactly the transactions that appear in the payment infos. ToList fixes
        /// the payment infos before the document is assembled.
        /// </summary>
        static XDocument GenerateXDocument(
            this IEnumerable<IGrouping<PaymentInfoKey, AtomicDebitDirect>> orders,
            System.Guid identification,
            string chargesAccountId,
            Model.ChargesType chargesType,
            Party creditor)
        {
            var header = orders.GenerateXmlHeader(identification, chargesAccountId, creditor);

            var paymentInfos = ( from order in orders
                                 select PaymentInfoGenerator.Generate(order, chargesAccountId, chargesType, creditor) )
                                         .ToList();

            return new XDocument(
                XmlExtensions.GetXElement(
                        "Document",
                        XmlExtensions.GetXsiAttribute(),
                        XmlExtensions.GetSchemaLocationAttribute(),
                        XmlExtensions.GetXElement(
                                "CstmrDrctDbtInitn",
                                    header,
                                    paymentInfos)));
        }
    }
}
