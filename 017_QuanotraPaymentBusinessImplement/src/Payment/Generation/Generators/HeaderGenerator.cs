/*
 * Builds the GrpHdr element that opens the payment file, together with the file identification the
 * caller uses to name the file. The identification is the supplied GUID written as 32 hexadecimal
 * digits without hyphens, and the message identification is that same text with "MSG" in front.
 * The transaction count and the control sum are totals across every group. The initiating party is
 * taken from the first group's debtor and from the configured software name and version.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static Quanotra.Payment.Business.Implementation.Payment.Generation.XmlExtensions;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation.Generators
{
    static internal class HeaderGenerator
    {
        public static Tuple<string, XElement> GenerateXmlHeader(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders, IUserConfig config, Guid paymentFileId)
        {
            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, "Business::Generation - Starting header generation");

            // The creation time is taken from the local clock when the header is built, so it
            // differs between two runs on the same payments.
            var creationDate              = DateTime.Now;
            var controlSum                = paymentOrders.ComputeControlSum();
            var nbOfTransactions          = paymentOrders.ComputeNbOfTransactions();
            // The "N" format gives 32 hex digits with no hyphens, so the message identification
            // becomes "MSG" followed by those 32 characters, 35 characters in all.
            var fileIdentification        = paymentFileId.ToString("N");
            var xmlMessageIdentification  = GenerateMessageIdentification(fileIdentification);

            InterfaceProvider.Provide<ILogger>()
                             .WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::Generation - Control sum is {0} and no of transactions is {1}", controlSum, nbOfTransactions));

            // ElementAt(0) assumes at least one group exists, which FileGenerator checks before
            // calling. When the file holds several debtors, only the first group's debtor name
            // appears in InitgPty.
            return new Tuple<string, XElement>(fileIdentification, GetXElement("GrpHdr",
                                                                                GetXElement("MsgId", xmlMessageIdentification),
                                                                                GetXElement("CreDtTm", creationDate),
                                                                                GetXElement("NbOfTxs", nbOfTransactions.ToString(CultureInfo.InvariantCulture)),
                                                                                GetXElement("CtrlSum", controlSum.ToString(CultureInfo.InvariantCulture)),
                                                                                paymentOrders.ElementAt(0).GenerateInitiationParty(config)));
        }

        private static XElement GenerateInitiationParty(this IGrouping<PaymentOrderKey, IAtomicPayment> paymentOrder, IUserConfig config)
        {
            return XmlExtensions.GetXElement("InitgPty",
                                             XmlExtensions.GetXElement("Nm", paymentOrder.Key.Debtor.Name),
                                             XmlExtensions.GetXElement("CtctDtls", 
                                                                       XmlExtensions.GetXElement("Nm", config.SoftwareName),
                                                                       XmlExtensions.GetXElement("Othr", config.SoftwareVersion)));
        }

        /// <summary>
        /// Enumerable.Sum over nullable decimals skips null amounts and returns zero for an empty
        /// sequence. For example, two groups holding 100.50 and 20, plus 0.25 give 120.75, written
        /// as "120.75" in invariant culture.
        /// </summary>
        private static decimal ComputeControlSum(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders)
        {
            var amounts = paymentOrders.SelectMany(o => o.Select(p => p.Amount));
            
            if (amounts != null)
            {
                return amounts.Sum().Value;
            }
            
            return 0.0M;
        }

        /// <summary>
        /// The count is the number of payments across all groups. For example, groups of 2 and 3
        /// payments give NbOfTxs "5".
        /// </summary>
        private static decimal ComputeNbOfTransactions(this IEnumerable<IGrouping<PaymentOrderKey, IAtomicPayment>> paymentOrders)
        {
            return paymentOrders.Select(o => o.Count()).Sum();
        }

        /// <summary>
        /// The "MSG" prefix is applied only to the XML MsgId. The bare identification is returned
        /// separately to the caller.
        /// </summary>
        private static string GenerateMessageIdentification(string fileIdentification)
        {
            return $"MSG{fileIdentification}";
        }
    }
}
