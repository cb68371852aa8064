/*
 * Builds the GrpHdr element: a message id derived from the order's GUID, the local creation time,
 * the transaction count, the amount sum and the initiating party. Count and sum are taken across
 * all groups, and numbers use the invariant culture, so decimals always print with a dot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Gardemex.Tools.Billing.DebitDirect.Engine.Model;
using Gardemex.Tools.Billing.Shared.Xml;

using static Gardemex.Tools.Billing.DebitDirect.Engine.Generation.XmlExtensions;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Generation
{
    static class HeaderGenerator
    {
        /// <summary>
        /// orders.First() throws when there are no groups, so an order needs at least one
        /// transaction. The initiating party is the same whichever group is passed.
        /// </summary>
        public static XElement GenerateXmlHeader(
            this IEnumerable<IGrouping<PaymentInfoKey, AtomicDebitDirect>> orders,
            Guid identification,
            string chargesAccountId,
            Party creditor)
        {
            var creationDate = DateTime.Now;
            var controlSum = orders.ComputeControlSum();
            var nbOfTransactions = orders.ComputeNbOfTransactions();

            // The "N" format gives 32 hex digits with no hyphens, so the message id is "MSG" plus
            // 32 characters, 35 in all.
            var messageId = GenerateMessageIdentification(identification.ToString("N"));

            return GetXElement(
                            "GrpHdr",
                                GetXElement(
                                    "MsgId",
                                    messageId),
                                GetXElement(
                                    "CreDtTm",
                                    creationDate),
                                GetXElement(
                                    "NbOfTxs",
                                    nbOfTransactions.ToString(CultureInfo.InvariantCulture)),
                                GetXElement(
                                    "CtrlSum",
                                    controlSum.ToString(CultureInfo.InvariantCulture)),
                                orders.First().GenerateInitiationParty(chargesAccountId, creditor));
        }

        /// <summary>
        /// Puts the creditor's name under Nm and the charges account id under Id/OrgId/Othr/Id.
        /// </summary>
        static XElement GenerateInitiationParty(
            this IGrouping<PaymentInfoKey, AtomicDebitDirect> orders,
            string chargesAccountId,
            Party creditor)
        {
            return GetXElement(
                    "InitgPty",
                        GetXElement(
                            "Nm",
                            creditor.Name),
                        GetXElement(
                            "Id",
                                GetXElement(
                                    "OrgId",
                                        GetXElement(
                                            "Othr",
                                                GetXElement(
                                                    "Id",
                                                    chargesAccountId)))));
        }

        /// <summary>
        /// Sum over decimal? skips null amounts; for amounts 10.50, null and 4.25 the control sum
        /// is 14.75.
        /// </summary>
        static decimal ComputeControlSum(
            this IEnumerable<IGrouping<PaymentInfoKey, AtomicDebitDirect>> orders)
        {
            return ( from o in orders
                     from p in o
                     select p.Amount ).Sum() ?? 0.0m;
        }

        /// <summary>
        /// Adds up the group sizes, so groups of 2 and 3 give 5. The result is a decimal holding a
        /// whole number, so it prints as "5".
        /// </summary>
        static decimal ComputeNbOfTransactions(
            this IEnumerable<IGrouping<PaymentInfoKey, AtomicDebitDirect>> orders)
        {
            return (from o in orders
                    let count = o.Count()
                    select count).Sum();
        }

        /// <summary>
        /// Adds the fixed "MSG" prefix to the file identification.
        /// </summary>
        static string GenerateMessageIdentification(string fileIdentification)
        {
            return "MSG" + fileIdentification;
        }
    }
}
