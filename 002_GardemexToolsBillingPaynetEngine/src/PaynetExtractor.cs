/*
 * Builds a PaynetConfig from a Gardemex invoice XML and its PDF. The shared BaseExtractor fills
 * the common fields first. The Paynet fields are then read by path, and several values are
 * normalised: the countries, the biller tax ID and the ISR customer number. The tax summary is
 * turned into ready-made TAX markup for the template.
 */
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Xml;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Gardemex.Tools.Billing.Paynet.Engine
{
    public static class PaynetExtractor
    {
        public static PaynetConfig Extract(XDocument xml, byte[] pdf)
        {
            PaynetConfig config = new PaynetConfig();

            BaseExtractor.Extract(config, xml);

            // The check comes after the base extraction, so base-level errors in the XML are
            // reported before a missing PDF.
            if (pdf == null || pdf.Length == 0)
                throw new ProcessingException("Paynet: PDF attachment is missing. This is an incomplete e-invoice.\n(Document backpack is missing)", Shared.Messages.UserMessages.NoPdfFileMsg.Get());

            config.PnBillAccountID = xml.GetValue("Envelope/Body/DeliveryInfo/eBillAccountID");
            config.PnDueDate = xml.GetValue("Envelope/Body/Bill/Header/PaymentInformation/PaymentDueDate").ToDate();
            config.PnDeliveryID = xml.GetValue("Envelope/Body/DeliveryInfo/DeliveryID");
            config.PnTaxElement = GetTaxElement(xml, xml.GetValue("Envelope/Body/Bill/Header/Currency"));
            config.PnAttachment = pdf;

            config.BillerCountry = config.BillerCountry.CleanupCountry();
            config.PnBillerTaxID = xml.GetValue("Envelope/Body/Bill/Header/SenderParty/PartyType/TaxID").CleanupTaxID();
            config.PayerCountry = config.PayerCountry.CleanupCountry();
            config.EsrCustomerNumber = config.EsrCustomerNumber.ToIsrCustomerNumber();

            return config;
        }

        /// <summary>
        /// Accepts either a 9-character value, returned unchanged, or three dash-separated numbers.
        /// For example, "01-12345-6" gives 01, 012345 and 6, joined as "010123456". Any other shape
        /// throws XmlFormatException, and non-numeric parts make int.Parse throw.
        /// </summary>
        public static string ToIsrCustomerNumber(this string value)
        {
            string[] parts = value.Split('-');

            if (parts.Length == 1)
            {
                if (value.Length == 9)
                    return value;
            }
            else if (parts.Length == 3)
            {
                int b = int.Parse(parts[0], CultureInfo.InvariantCulture);
                int c = int.Parse(parts[1], CultureInfo.InvariantCulture);
                int p = int.Parse(parts[2], CultureInfo.InvariantCulture);

                return string.Format(CultureInfo.InvariantCulture, "{0:00}{1:000000}{2:0}", b, c, p);
            }

            throw new XmlFormatException(ErrorHandlers.EsrError, value);
        }

        /// <summary>
        /// Keeps only the digits and prefixes CHE; for example, "CHE-123.456.789 MWST" gives
        /// "CHE123456789". A null or empty value gives an empty string.
        /// </summary>
        public static string CleanupTaxID(this string value)
        {
            if (!string.IsNullOrEmpty(value))
                return "CHE" + new string(value.Where(x => Char.IsDigit(x)).ToArray());
            else
                return "";
        }

        /// <summary>
        /// Emits one TAX block per TaxDetail, indented to fit the template, with the invoice
        /// currency on both amounts; with no TaxDetail the result is empty. The trailing newline
        /// and spaces are trimmed away.
        /// </summary>
        static string GetTaxElement(XDocument xml, string currency)
        {
            XElement[] taxDetails = xml.XPathSelectElements("Envelope/Body/Bill/Summary/Tax/TaxDetail").ToArray();

            StringBuilder sb = new StringBuilder();

            foreach (XElement tax in taxDetails)
            {
                string baseAmountExclusiveTax = tax.GetValue("BaseAmountExclusiveTax");
                string rate = tax.GetValue("Rate");
                string amount = tax.GetValue("Amount");

                string nl = Environment.NewLine;

                string text = string.Format("<TAX>{0}" +
                    @"        <TAX-BASIS><Amount Currency=""{1}"">{2}</Amount></TAX-BASIS>{0}" +
                    @"        <Rate Category=""S"">{3}</Rate>{0}" +
                    @"        <Amount Currency=""{1}"">{4}</Amount>{0}" +
                    @"      </TAX>{0}" +
                    "      ", nl, currency, baseAmountExclusiveTax, rate, amount);

                sb.Append(text);
            }
            return sb.ToString().Trim();
        }
    }
}
