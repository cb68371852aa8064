/*
 * Reads a Gardemex invoice XDocument into a FisConfig: first the shared fields through
 * BaseExtractor, then the FIS factoring fields, the delivery address, the line items and the
 * summary taxes. Required fields go through CheckExists, and ContractID and CreditorID are limited
 * to three characters. Line items and tax details are rewritten in place, with elements that FIS
 * does not take removed, and then stored as XML text. The input document is therefore changed by
 * Extract.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using static System.Xml.XPath.Extensions;
using Gardemex.Tools.Billing.Shared.Xml;
using static Gardemex.Tools.Billing.Shared.Core.ErrorHandlers;

namespace Gardemex.Tools.Billing.Factoring.Fis.Engine
{
    public static class FisExtractor
    {
        public static FisConfig Extract(XDocument xml)
        {
            var config = new FisConfig();
            // Fills the shared biller, payer and document fields that the delivery fallback and
            // the country cleanup below rely on.
            BaseExtractor.Extract(config, xml);

            config.FisSenderID = BaseExtractor.CheckExists(
                BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/SenderID"), "SenderID");

            config.FisRecipientID = BaseExtractor.CheckExists(
                BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/RecipientID"), "RecipientID");

            config.FisMode = BaseExtractor.CheckExists(
                BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/Mode"), "Mode");

            // CreditWorthinessTicketID is the only factoring field here read without an existence
            // check, so it may be empty.
            config.FisCreditWorthinessID = BaseExtractor.GetValue(xml,
                "Envelope/Body/Factoring/CreditWorthinessTicketID");

            // Existence is checked first, then length; a four-character contract ID is rejected
            // with ParamLengthError.
            config.FisContractID = BaseExtractor.CheckMaxLength(
                BaseExtractor.CheckExists(BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/ContractID"),
                    "ContractID"), 3, ParamLengthError);

            config.FisCreditorID = BaseExtractor.CheckMaxLength(BaseExtractor.CheckExists(
                        BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/CreditorID"), "CreditorID"), 3,
                    ParamLengthError);

            config.FisBillTypeID = BaseExtractor.CheckExists(
                BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/BillTypeID"), "BillTypeID");

            config.FisCustomerType = BaseExtractor.CheckExists(
                BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/CustomerType"), "CustomerTypeID");

            config.FisTransactionID = BaseExtractor.CheckExists(
                BaseExtractor.GetValue(xml, "Envelope/Body/DeliveryInfo/TransactionID"),
                "TransactionID");

            // The base extraction has already filled both countries; they are normalised here in
            // the same way as the delivery country.
            config.BillerCountry = BaseExtractor.CleanupCountry(config.BillerCountry);
            config.PayerCountry = BaseExtractor.CleanupCountry(config.PayerCountry);
            config.FisTaxID = BaseExtractor.GetValue(xml, "Envelope/Body/Factoring/TaxID");

            // These three steps run last because ExtractItems and ExtractSummaryTaxes remove
            // elements from xml, and the reads above need the document unchanged.
            ExtractDelivery(xml, config);
            ExtractItems(xml, config);
            ExtractSummaryTaxes(xml, config);

            return config;
        }

        private static void ExtractDelivery(XDocument xml, FisConfig config)
        {
            config.FisDeliveryCompanyName = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/CompanyName");

            config.FisDeliveryFamilyName = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/FamilyName");

            config.FisDeliveryGivenName = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/GivenName");

            config.FisDeliveryAddress1 = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/Address1");

            config.FisDeliveryAddress2 = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/Address2");

            config.FisDeliveryPOBox = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/POBox");

            config.FisDeliveryZip = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/ZIP");

            config.FisDeliveryCity = BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/City");

            config.FisDeliveryCountry = BaseExtractor.CleanupCountry(BaseExtractor.GetValue(xml,
                "Envelope/Body/Bill/Header/DeliveryPlace/Address/Country"));

            // Joining company and family name means the check passes if either one is present; C#
            // treats null as empty in the concatenation. For example, a delivery address with a
            // family name, street and city but no ZIP fails the check, and all nine delivery
            // fields are replaced by the payer's, so the two addresses are never mixed.
            if (string.IsNullOrWhiteSpace(config.FisDeliveryCompanyName +
                                          config.FisDeliveryFamilyName) ||
                string.IsNullOrWhiteSpace(config.FisDeliveryAddress1) ||
                string.IsNullOrWhiteSpace(config.FisDeliveryCity) ||
                string.IsNullOrWhiteSpace(config.FisDeliveryZip))
            {
                config.FisDeliveryCompanyName = config.PayerCompanyName;
                config.FisDeliveryFamilyName = config.PayerFamilyName;
                config.FisDeliveryGivenName = config.PayerGivenName;
                config.FisDeliveryAddress1 = config.PayerAddress1;
                config.FisDeliveryAddress2 = config.PayerAddress2;
                config.FisDeliveryPOBox = config.PayerPOBox;
                config.FisDeliveryZip = config.PayerZip;
                config.FisDeliveryCity = config.PayerCity;
                config.FisDeliveryCountry = config.PayerCountry;
            }
        }

        private static void ExtractItems(XDocument xml, FisConfig config)
        {
            // ToArray takes a snapshot of the line items before the loop removes child elements
            // from them.
            var lineItems = xml.XPathSelectElements("Envelope/Body/Bill/LineItems/LineItem").ToArray();
            var xmlLineItem = new StringBuilder();

            foreach (var item in lineItems)
            {
                var tax = item.XPathSelectElement("Tax");

                // ProductGroup and AccountAssignment are optional and are removed only when
                // present.
                if (item.XPathSelectElement("ProductGroup") != null)
                {
                    item.XPathSelectElement("ProductGroup").Remove();
                }

                // AmountExclusiveTax, Tax, Tax/TotalTax and Tax/TaxDetail/BaseAmountInclusiveTax
                // have no null check, so every line item must contain them or a
                // NullReferenceException is thrown.
                item.XPathSelectElement("AmountExclusiveTax").Remove();

                if (item.XPathSelectElement("AccountAssignment") != null)
                {
                    item.XPathSelectElement("AccountAssignment").Remove();
                }

                tax.XPathSelectElement("TotalTax").Remove();
                tax.XPathSelectElement("TaxDetail/BaseAmountInclusiveTax").Remove();

                // Each pruned element is appended as serialised XML, and the joined text fills the
                // raw @fisLineItems slot.
                xmlLineItem.Append(item.ToString());
            }

            config.FisLineItems = xmlLineItem.ToString();
        }

        private static void ExtractSummaryTaxes(XDocument xml, FisConfig config)
        {
            var taxes = xml.XPathSelectElements("Envelope/Body/Bill/Summary/Tax/TaxDetail").ToArray();
            var sb = new StringBuilder();

            foreach (var tax in taxes)
            {
                // Only the base amount is removed from each summary TaxDetail; the remaining tax
                // detail content is kept as XML text.
                tax.XPathSelectElement("BaseAmountInclusiveTax").Remove();
                sb.Append(tax.ToString());
            }

            config.FisTaxDetails = sb.ToString().Trim();
            // The summary TotalTax element must exist, because its Value is read without a null
            // check.
            config.FisTaxAmount = BaseExtractor.ToDecimal(xml
                .XPathSelectElement("Envelope/Body/Bill/Summary/Tax/TotalTax")
                .Value);
        }
    }
}
