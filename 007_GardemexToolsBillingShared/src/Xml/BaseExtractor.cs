/*
 * Copies invoice values from a loaded Envelope document into a BaseConfig and offers extension
 * helpers to convert and validate those values. Extract calls GetValue with a fixed path for each
 * field. An absent element gives empty text, which ToDate, ToDecimal and ParseEsrCustomerNumber
 * turn into defaults rather than errors. Malformed values throw XmlFormatException carrying an
 * ErrorHandlers entry and the offending text. The Check helpers throw the same way and otherwise
 * return their input, so callers can chain them.
 */
using System;
using Gardemex.Tools.Billing.Shared.Exception;
using System.Globalization;
using System.Linq;
using Gardemex.Tools.Billing.Shared.Core;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Gardemex.Tools.Billing.Shared.Xml
{
    public static class BaseExtractor
    {
        public static void Extract(BaseConfig config, XDocument xml)
        {
            // Runs RoundingCorrector.FixRounding before any read, so the amounts below come from
            // the document as that call leaves it.
            RoundingCorrector.FixRounding(xml);

            config.CreationDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            config.DocumentDate = ToDate(GetValue(xml, "Envelope/Body/Bill/Header/DocumentDate"));
            // Leading zeros are dropped: 000123 becomes 123, and an ID made only of zeros becomes
            // empty text.
            config.DocumentID = GetValue(xml, "Envelope/Body/Bill/Header/DocumentID").TrimStart(new[] { '0' });
            config.DocumentInfo = GetValue(xml, "Envelope/Body/Bill/Header/DocumentType");
            // Free text longer than 70 characters is cut to 67 characters plus three dots.
            config.FreeText = MaxLength(GetValue(xml, "Envelope/Body/Bill/Header/FreeText"), 70);
            config.Language = GetValue(xml, "Envelope/Body/Bill/Header/Language");
            config.StartDate = ToDate(GetValue(xml, "Envelope/Body/Bill/Header/AchievementDate/StartDateAchievement"));
            config.EndDate = ToDate(GetValue(xml, "Envelope/Body/Bill/Header/AchievementDate/EndDateAchievement"));
            config.BillerID = GetValue(xml, "Envelope/Body/DeliveryInfo/BillerID");
            config.BillerCompanyName = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/CompanyName");
            config.BillerFamilyName = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/FamilyName");
            config.BillerGivenName = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/GivenName");
            config.BillerAddress1 = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/Address1");
            config.BillerAddress2 = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/Address2");
            config.BillerZip = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/ZIP");
            config.BillerCity = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/City");
            config.BillerCountry = GetValue(xml, "Envelope/Body/Bill/Header/SenderParty/PartyType/Address/Country");
            config.PayerID = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/CustomerID");
            config.PayerCompanyName = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/CompanyName");
            config.PayerFamilyName = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/FamilyName");
            config.PayerGivenName = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/GivenName");
            config.PayerAddress1 = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/Address1");
            config.PayerAddress2 = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/Address2");
            config.PayerZip = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/ZIP");
            config.PayerCity = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/City");
            config.PayerCountry = GetValue(xml, "Envelope/Body/Bill/Header/ReceiverParty/PartyType/Address/Country");
            config.EsrReferenceNumber = GetValue(xml, "Envelope/Body/Bill/Header/PaymentInformation/ESR/ESRReferenceNumber");
            // Stored as nine digits, with any dashed form expanded first, so
            // EsrFormattedCustomerNumber can slice it by position.
            config.EsrCustomerNumber = ParseEsrCustomerNumber(GetValue(xml, "Envelope/Body/Bill/Header/PaymentInformation/ESR/ESRCustomerNumber"));
            config.TotalExclusiveTax = ToDecimal(GetValue(xml, "Envelope/Body/Bill/Summary/TotalAmountExclusiveTax"));
            config.TotalInclusiveTax = ToDecimal(GetValue(xml, "Envelope/Body/Bill/Summary/TotalAmountInclusiveTax"));
            config.Currency = GetValue(xml, "Envelope/Body/Bill/Header/Currency");
            config.Rounding = ToDecimal(GetValue(xml, "Envelope/Body/Bill/Summary/Rounding"));
            config.TotalAmount = ToDecimal(GetValue(xml, "Envelope/Body/Bill/Summary/TotalAmountDue"));
        }

        /// <summary>
        /// Takes the first element the path matches, relative to the document; the overload below
        /// starts from an element instead. Only space characters are trimmed from each end, so tabs
        /// and line breaks stay.
        /// </summary>
        public static string GetValue(this XDocument xml, string xpath)
        {
            var element = xml.XPathSelectElement(xpath);
            if (element == null)
            {
                return "";
            }
            return element.Value.TrimStart(new []{' '}).TrimEnd(new[] { ' ' });
        }

        public static string GetValue(this XElement xml, string xpath)
        {
            var element = xml.XPathSelectElement(xpath);
            if (element == null)
            {
                return "";
            }
            return element.Value.TrimStart(new[] { ' ' }).TrimEnd(new[] { ' ' });
        }

        /// <summary>
        /// Accepts only the exact yyyy-MM-dd form, read with the invariant culture; any other text
        /// raises DateError carrying that text.
        /// </summary>
        public static DateTime ToDate(this string value)
        {
            if (value == "")
            {
                return new DateTime();
            }

            try
            {
                return DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new XmlFormatException(ErrorHandlers.DateError, value);
            }
        }

        /// <summary>
        /// Callers must pass a length of at least 3, since the cut keeps length minus 3 characters.
        /// With 70, a 75-character value becomes 67 characters plus ..., exactly 70.
        /// </summary>
        public static string MaxLength(this string value, int length)
        {
            if (value.Length > length)
            {
                return value.Substring(0, length - 3) + "...";
            }

            return value;
        }

        /// <summary>
        /// Allows a decimal point, a sign and surrounding white space but no thousands separator,
        /// using the invariant culture. So 1234.50 parses, while 1,234.50 raises DecimalError.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            if (value == "")
            {
                return 0.0m;
            }
            try
            {
                return decimal.Parse(value, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new XmlFormatException(ErrorHandlers.DecimalError, value);
            }
        }

        /// <summary>
        /// Only empty text returns empty text; null becomes CH. Other input is compared in lower
        /// case, so the listed names for Switzerland, France, Germany and Italy map to two-letter
        /// codes. Anything else comes back in upper case, so Austria becomes AUSTRIA and ch becomes
        /// CH.
        /// </summary>
        public static string CleanupCountry(this string country)
        {
            if (country == "")
            {
                return "";
            }

            country = country ?? "CH";
            country = country.ToLowerInvariant();

            switch (country)
            {
                case "suisse":
                case "schweiz":
                case "switzerland":
                case "svizzera":
                    country = "CH";
                    break;
                case "france":
                case "frankreich":
                    country = "FR";
                    break;
                case "allemagne":
                case "deutschland":
                case "germany":
                    country = "DE";
                    break;
                case "italie":
                case "italia":
                case "italien":
                case "italy":
                    country = "IT";
                    break;
            }

            return country.ToUpperInvariant();
        }

        /// <summary>
        /// Compares at day level through DateToInt: a date before today raises DateError, while
        /// today or later is returned unchanged.
        /// </summary>
        public static DateTime CheckExpired(this DateTime date)
        {
            if (DateToInt(DateTime.Now) > DateToInt(date))
            {                
                throw new XmlFormatException(ErrorHandlers.DateError, date.ToString());
            }
            return date;
        }

        public static string CheckMaxLength(this string value, int length, ErrorHandler handler)
        {
            if (value.Length > length)
            {
                throw new XmlFormatException(handler, value);
            }
            return value;
        }

        public static string CheckLength(this string value, int length, ErrorHandler handler)
        {
            if (value.Length != length)
            {
                throw new XmlFormatException(handler, value);
            }
            return value;
        }

        /// <summary>
        /// Null and empty both count as missing; the error carries the element name passed in, not
        /// the value.
        /// </summary>
        public static string CheckExists(this string value, string element)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new XmlFormatException(ErrorHandlers.MissingError, element);
            }
            return value;
        }

        /// <summary>
        /// Returns empty text for empty input; any value it returns otherwise is nine digits, and
        /// failing input throws instead.
        /// </summary>
        public static string ParseEsrCustomerNumber(string raw)
        {
            if (string.IsNullOrEmpty(raw))
            {
                return "";
            }

            // A dashed number needs exactly three parts, which are re-padded to two, six and one
            // digits: 01-1234-5 gives 1, 1234 and 5, formatted as 010012345.
            if (raw.Contains('-'))
            {
                string[] splittedCustomerNumber = raw.Split('-');

                if (splittedCustomerNumber.Length != 3)
                {
                    throw new XmlFormatException(ErrorHandlers.EsrError, raw);
                }

                int part1 = int.Parse(splittedCustomerNumber[0], CultureInfo.InvariantCulture);
                int part2 = int.Parse(splittedCustomerNumber[1], CultureInfo.InvariantCulture);
                int part3 = int.Parse(splittedCustomerNumber[2], CultureInfo.InvariantCulture);

                raw = string.Format("{0:00}{1:000000}{2:0}", part1, part2, part3);
            }

            
            // Both paths end here. Undashed input must already be nine digits, and dashed parts
            // too wide for their slot, such as a three-digit first part, make the result longer
            // than nine and fail.
            if (raw.Length != 9 || raw.Any(x => !char.IsDigit(x)))
            {
                throw new XmlFormatException(ErrorHandlers.EsrError, raw);
            }

            return raw;
        }

        /// <summary>
        /// Packs the two-digit year, month and day into one six-digit number, so comparing two
        /// results compares calendar days and ignores the time of day.
        /// </summary>
        public static int DateToInt(DateTime date)
        {
            return int.Parse(date.ToString("yyMMdd"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses family name, a space and given name only when the company name is exactly empty
        /// text, which Extract stores for an absent element.
        /// </summary>
        public static string GetBillerEntityName(BaseConfig config)
        {
            if (config.BillerCompanyName == "")
            {
                return string.Format("{0} {1}", config.BillerFamilyName, config.BillerGivenName);
            }
            return config.BillerCompanyName;
        }

        public static string GetPayerEntityName(BaseConfig config)
        {
            if (config.PayerCompanyName == "")
            {
                return string.Format("{0} {1}", config.PayerFamilyName, config.PayerGivenName);
            }
            return config.PayerCompanyName;
        }

        /// <summary>
        /// Strips the extension and returns the text after the last underscore: a path ending in
        /// bill_42.xml gives 42, and a name with no underscore is returned whole.
        /// </summary>
        public static string GetBillerIdFromFilePath(string path)
        {
            var filename = System.IO.Path.GetFileNameWithoutExtension(path);
            var splitted = filename.Split('_');
            return splitted.Last();
        }
    }
}
