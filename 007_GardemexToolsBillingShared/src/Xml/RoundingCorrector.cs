/*
 * Rebuilds the tax totals of a bill held in an XDocument. Line-item tax details are summed per
 * rate into TaxDetail accumulators. Each summary tax detail is then overwritten with the sums for
 * its rate, the total tax is recomputed, and the gap to the stated inclusive total is written as
 * the rounding. FixRounding runs the line-item pass before the summary pass because the latter
 * reads the filled list. A gap above 2.0 raises XmlFormatException; other failures are logged and
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Messages;

namespace Gardemex.Tools.Billing.Shared.Xml
{
    public class RoundingCorrector
    {
        public static void FixRounding(XDocument doc)
        {
            try
            {
                // The paths are relative to the document node and have no namespace prefix, so
                // elements in a namespace do not match and the array comes back empty.
                var items = doc.XPathSelectElements("Envelope/Body/Bill/LineItems/LineItem").ToArray();
                var taxDetails = new List<TaxDetail>();
                foreach (var item in items)
                {
                    ProcessLineItem(item, taxDetails);
                }
                
                // Must come after the loop, because the summary pass reads taxDetails as filled by
                // every line item.
                FixSummaryTax(doc.XPathSelectElement("Envelope/Body/Bill/Summary"), taxDetails);
            }
            catch (XmlFormatException fe)
            {
                // Format errors, such as a rounding gap above the threshold, are passed on to the
                // caller.
                throw fe;
            }
            catch (System.Exception)
            {
                // Any other failure, for example a missing Rate element or no Summary element, is
                // only logged. Edits already made to the document stay in place.
                Logger.WriteLine("<global>", "Could not correct the rounding.");
            }
        }

        private static void ProcessLineItem(XElement item, List<TaxDetail> taxDetails)
        {
            var taxGroup = item.XPathSelectElements("Tax/TaxDetail").ToArray();
            foreach (var taxElement in taxGroup)
            {
                var rate = BaseExtractor.ToDecimal(taxElement.XPathSelectElement("Rate").Value);
                var amount = BaseExtractor.ToDecimal(taxElement.XPathSelectElement("Amount").Value);
                var excl = BaseExtractor.ToDecimal(taxElement.XPathSelectElement("BaseAmountExclusiveTax").Value);
                var incl = BaseExtractor.ToDecimal(taxElement.XPathSelectElement("BaseAmountInclusiveTax").Value);

                // Rates are grouped by decimal value, so 7.7 and 7.70 land in the same
                // accumulator.
                var taxDetail = FindTaxDetailFromRateOrCreate(taxDetails, rate);
                taxDetail.Amount = taxDetail.Amount + amount;
                taxDetail.BaseAmountExclusiveTax = taxDetail.BaseAmountExclusiveTax + excl;
                taxDetail.BaseAmountInclusiveTax = taxDetail.BaseAmountInclusiveTax + incl;
            }

            BaseExtractor.ToDecimal(item.XPathSelectElement("AmountInclusiveTax").Value);
            BaseExtractor.ToDecimal(item.XPathSelectElement("AmountExclusiveTax").Value);
        }

        private static decimal? GetValue(XElement summary, string element)
        {
            var valueElement = summary.XPathSelectElement(element);
            // Returns null for an absent element, which lets FixSummaryTax skip the summary
            // instead of throwing.
            return valueElement == null ? null : (decimal?) BaseExtractor.ToDecimal(valueElement.Value);
        }

        private static void FixSummaryTax(XElement summary, List<TaxDetail> taxDetails)
        {
            var taxGroup = summary.XPathSelectElements("Tax/TaxDetail").ToArray();
            decimal newTax = 0.0m;
            decimal newExcl = 0.0m;
            decimal newIncl = 0.0m;

            var exclSummary = GetValue(summary, "TotalAmountExclusiveTax");
            var inclSummary = GetValue(summary, "TotalAmountInclusiveTax");
            var dueSummary = GetValue(summary, "TotalAmountDue");

            // If any of the three totals is missing, the summary is left untouched.
            if (exclSummary == null || inclSummary == null || dueSummary == null)
            {
                return;
            }

            foreach (var taxElement in taxGroup)
            {
                var rate = BaseExtractor.ToDecimal(taxElement.XPathSelectElement("Rate").Value);
                TaxDetail taxDetail = FindTaxDetailFromRateOrCreate(taxDetails, rate);

                // A summary rate with no matching line items gets a fresh zeroed accumulator, so
                // its bases and amount are written as 0.
                taxElement.XPathSelectElement("BaseAmountExclusiveTax").Value = taxDetail.BaseAmountExclusiveTax.ToString(CultureInfo.InvariantCulture);
                taxElement.XPathSelectElement("BaseAmountInclusiveTax").Value = taxDetail.BaseAmountInclusiveTax.ToString(CultureInfo.InvariantCulture);

                // The tax is derived from the summed bases, not from the summed line amounts. For
                // example, bases of 100.00 and 107.70 give 7.70.
                var diff = taxDetail.BaseAmountInclusiveTax - taxDetail.BaseAmountExclusiveTax;
                taxElement.XPathSelectElement("Amount").Value = diff.ToString(CultureInfo.InvariantCulture);

                newTax += diff;
                newExcl += taxDetail.BaseAmountExclusiveTax;
                newIncl += taxDetail.BaseAmountInclusiveTax;
            }

            // The total tax is the sum of the per-rate differences computed in the loop.
            summary.XPathSelectElement("Tax/TotalTax").Value = newTax.ToString(CultureInfo.InvariantCulture);

            // Since newTax sums inclusive minus exclusive bases, newExcl + newTax equals the
            // summed inclusive bases. A stated total of 107.75 against a summed 107.70 gives a
            // rounding of 0.05.
            var rounding = Abs(inclSummary.GetValueOrDefault() - (newExcl + newTax));
            // Checked before writing, so a gap above 2.0 throws and leaves Rounding unchanged;
            // exactly 2.0 passes.
            CheckRounding(rounding, 2.0m);
            summary.XPathSelectElement("Rounding").Value = rounding.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Linear search that appends a zeroed entry for a new rate, so later calls with that rate
        /// return the same object.
        /// </summary>
        private static TaxDetail FindTaxDetailFromRateOrCreate(List<TaxDetail> taxDetails, decimal rate)
        {
            var val = taxDetails.Find(t => t.Rate == rate);
            if (val == null)
            {
                val = new TaxDetail();
                val.Rate = rate;
                taxDetails.Add(val);
            }
            return val;
        }

        private static void CheckExact(decimal expected, decimal actual)
        {
            if (expected.CompareTo(actual) != 0)
            {
                throw new XmlFormatException(new ErrorHandler(ErrorHandlers.DecimalError.Code,
                    "The amount is incorrect", UserMessages.AmountIncorrectMsg), actual.ToString());
            }
        }

        /// <summary>
        /// Throws only when the rounding is strictly above the threshold; the value is appended to
        /// the user message.
        /// </summary>
        private static void CheckRounding(decimal rounding, decimal threshold)
        {
            if (rounding.CompareTo(threshold) > 0)
            {
                throw new XmlFormatException(
                    new ErrorHandler(ErrorHandlers.DecimalError.Code, "The error due to rounding is too high",
                        UserMessages.RoundingIncorrectMsg), rounding.ToString());
            }
        }

        private static decimal Abs(decimal value)
        {
            // Negates negative values, for example -0.05 becomes 0.05.
            return (value.CompareTo(0.0m) < 0) ? (value * -1.0m) : value;
        }
    }

    /// <summary>
    /// Mutable per-rate accumulator whose amounts start at zero so sums can be added directly.
    /// </summary>
    public class TaxDetail
    {
        public TaxDetail()
        {
            Rate = 0.0m;
            Amount = 0.0m;
            BaseAmountExclusiveTax = 0.0m;
            BaseAmountInclusiveTax = 0.0m;
        }

        public decimal Rate { get; set; }
        public decimal Amount { get; set; }

        public decimal BaseAmountExclusiveTax { get; set; }
        public decimal BaseAmountInclusiveTax { get; set; }
    }
}
