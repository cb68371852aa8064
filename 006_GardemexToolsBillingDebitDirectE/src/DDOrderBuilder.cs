/*
 * Builds and parses the fixed-width text records of a debit-direct order: a header record of type
 * "00", one transaction record of type "47" per bill, and a total record of type "97". Every
 * record starts with the 50-character prefix from BuildHeader, so the Extract methods can read due
 * date, sender id, order number, record type and transaction number at fixed offsets. The rest of
 * each record is laid out by the Build method for its type. The Substring offsets in the Extract
 * methods are tied to the widths used in the Build methods, so changing a width means changing the
 * matching offsets.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    #region Using directives

    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    using Gardemex.Tools.Billing.Shared.Xml;

    #endregion Using directives

    /// <summary>
    /// Permet de construire des elements des commandes
    /// </summary>
    public sealed class DDOrderBuilder
    {
        /// <summary>
        /// Represente le type enregistrement de transaction
        /// </summary>
        private const string TypeTransaction = "47";

        /// <summary>
        /// Represente le type enregistrement de total
        /// </summary>
        private const string TypeTotalRecord = "97";

        /// <summary>
        /// Represente l'enregistrement
        /// </summary>
        private const string TypeHeaderRecord = "00";

        #region Construction a partir d'une facture

        /// <summary>
        /// Construit une partie d'enregistrement de transaction
        /// </summary>
        public static string BuildTransaction(DDConfig config, int orderNumber, int transactionNumber)
        {
            // After the 50-character prefix come the currency at 50–52 and the amount at 53–65,
            // where ExtractAmountFromPartialRecord reads it. Then follow the payer's name,
            // address, zip and city, DDDebAccount, the message block, and the biller's details.
            // The fixed widths add up to 560 characters plus the PadMessage block for 4 lines of
            // 35, which gives 700 if that block is 140 wide, the same length as the header and
            // total records.
            return BuildHeader(TypeTransaction, orderNumber, transactionNumber, config.DDDueDate, config.DDSenderId)
                   + BaseRecordBuilder.PadString(config.Currency, 3, Padding.RightSpaces)
                   + BaseRecordBuilder.PadDecimalWithoutDot(config.TotalAmount, 13)
                   + BaseRecordBuilder.PadString(string.Empty, 1, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 3, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 2, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 9, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 6, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.EsrReferenceNumber, 27, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 8, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(
                       BaseExtractor.GetPayerEntityName(config),
                       35,
                       Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 35, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.PayerAddress1, 35, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.PayerZip, 10, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.PayerCity, 25, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.DDDebAccount, 21, Padding.RightSpaces) // Account Number Support
                   + BaseRecordBuilder.PadString(string.Empty, 119, Padding.RightSpaces)
                   + BaseRecordBuilder.PadMessage(config.DDMessage, 4, 35)
                   + BaseRecordBuilder.PadString(string.Empty, 4, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(BaseExtractor.GetBillerEntityName(config), 35, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 35, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.BillerAddress1, 35, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.BillerZip, 10, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.BillerCity, 25, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 14, Padding.RightSpaces);
        }

        /// <summary>
        /// Construit un enregistrement d'en-tete de commande
        /// </summary>
        public static string BuildHeaderRecord(int orderNumber, DDConfig config)
        {
            // The -1 transaction number is ignored for this type, and BuildHeader writes 000000
            // instead. After the prefix come the biller name (35), DDCrAccount (21),
            // DDCustomerType (3) and the canonical 9-digit number, then 582 spaces, making 50 +
            // 650 = 700 characters.
            return BuildHeader(TypeHeaderRecord, orderNumber, -1, config.DDDueDate, config.DDSenderId)
                   + BaseRecordBuilder.PadString(GetBillerEntityName(config), 35, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.DDCrAccount, 21, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(config.DDCustomerType, 3, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(CanonicalizeBvrNumber(config.EsrCustomerNumber), 9, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(string.Empty, 582, Padding.RightSpaces);
        }

        #endregion Construction a partir d'une facture

        #region Simple Constructions

        /// <summary>
        /// Construit un enregistrement de total de commande
        /// </summary>
        public static string BuildTotalRecord(
            int orderNumber,
            int transactionsCount,
            DateTime dueDate,
            string senderId,
            string currency,
            decimal totalAmount)
        {
            // After the prefix, the currency sits at 50–52, the transaction count at 53–58 as six
            // zero-padded digits (3 transactions give "000003"), and the amount at 59–71. These
            // are the offsets the Extract methods read, and 628 spaces bring the record to 700.
            return BuildHeader(TypeTotalRecord, orderNumber, -1, dueDate, senderId)
                   + BaseRecordBuilder.PadString(currency, 3, Padding.RightSpaces)
                   + BaseRecordBuilder.PadString(transactionsCount.ToString(CultureInfo.InvariantCulture), 6, Padding.LeftZeroes)
                   + BaseRecordBuilder.PadDecimalWithoutDot(totalAmount, 13)
                   + BaseRecordBuilder.PadString(string.Empty, 628, Padding.RightSpaces);
        }

        /// <summary>
        /// Construit un en-tete d'enregistrement standard
        /// </summary>
        private static string BuildHeader(
            string type,
            int orderNumber,
            int transactionNumber,
            DateTime dueDate,
            string senderId)
        {
            // The transaction number field is six characters: 000000 for a header, 999999 for a
            // total, and for a transaction the given number zero-padded, so 12 becomes 000012.
            var transactionNumberString = string.Empty;

            switch (type)
            {
                case TypeHeaderRecord:
                    transactionNumberString = "000000";
                    break;

                case TypeTransaction:
                    transactionNumberString = BaseRecordBuilder.PadString(
                        transactionNumber.ToString(CultureInfo.InvariantCulture),
                        6,
                        Padding.LeftZeroes);
                    break;

                case TypeTotalRecord:
                    transactionNumberString = "999999";
                    break;
            }

            // The prefix is laid out by offset as follows. A fixed "036" takes 0–2 and the due
            // date as yyMMdd takes 3–8, followed by six spaces at 9–14 and a fixed "1" at 15. The
            // sender id takes 16–32 and the order number takes 33–34 as two zero-padded digits (7
            // becomes 07). The record type takes 35–36, the transaction number 37–42, and a
            // seven-character zero-padded field 43–49, for 50 characters in all.
            return $"036" +
                    BaseRecordBuilder.PadString(dueDate.ToString("yyMMdd"), 6, Padding.RightSpaces)
                    + BaseRecordBuilder.PadString(string.Empty, 6, Padding.RightSpaces)
                    + "1"
                    + BaseRecordBuilder.PadString(senderId, 17, Padding.RightSpaces)
                    + BaseRecordBuilder.PadString(
                        orderNumber.ToString(CultureInfo.InvariantCulture),
                        2,
                        Padding.LeftZeroes)
                    + type
                    + transactionNumberString
                    + BaseRecordBuilder.PadString(string.Empty, 7, Padding.LeftZeroes);
        }

        #endregion Simple Constructions

        #region Extractions

        #region From total records

        /// <summary>
        /// Extrait le montant d'un enregistrement de total
        /// </summary>
        public static decimal ExtractAmountFromTotalRecord(string totalRecord)
        {
            // An empty total record, as on a freshly constructed DDFileOrder, reads as zero.
            // Otherwise the 13 digits are taken as hundredths, so "0000000012345" reads as 123.45.
            return string.IsNullOrEmpty(totalRecord)
                       ? 0.0m
                       : decimal.Parse(totalRecord.Substring(59, 13), CultureInfo.InvariantCulture) / 100.0m;
        }

        /// <summary>
        /// Extrait le numero de commande d'un enregistrement de total
        /// </summary>
        public static int ExtractOrderNumberFromTotalRecord(string totalRecord)
        {
            // Empty input gives -1, which no two-digit order number written at 33–34 can produce.
            return string.IsNullOrEmpty(totalRecord) ? -1 : int.Parse(totalRecord.Substring(33, 2), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Extrait la date d'echeance d'un enregistrement de total
        /// </summary>
        public static int ExtractDueDateFromTotalRecord(string totalRecord)
        {
            // The due date comes back as its yyMMdd digits parsed into an int, or 0 for empty
            // input.
            return string.IsNullOrEmpty(totalRecord) ? 0 : int.Parse(totalRecord.Substring(3, 6), CultureInfo.InvariantCulture);
        }

        #endregion From total records

        #region From partial record

        /// <summary>
        /// Extrait le montant part d'un enregistrement de partial
        /// </summary>
        public static decimal ExtractAmountFromPartialRecord(string partialRecord)
        {
            // Transaction amounts sit at 53–65 rather than 59–71 because transaction records have
            // no six-digit count field before the amount. They are likewise read as hundredths.
            return string.IsNullOrEmpty(partialRecord)
                       ? decimal.Zero
                       : decimal.Parse(partialRecord.Substring(53, 13), CultureInfo.InvariantCulture) / 100.0m;
        }

        #endregion From partial record

        #region From total record

        /// <summary>
        /// Extrait le numero de l'envoyeur depuis un enregistrement de total
        /// </summary>
        public static string ExtractSenderIdFromTotalRecord(string totalRecord)
        {
            // Trim drops the right-hand spaces added when the sender id was written into its
            // 17-character field.
            return string.IsNullOrEmpty(totalRecord) ? string.Empty : totalRecord.Substring(16, 17).Trim();
        }

        /// <summary>
        /// Extrait le nom de la monnaie depuis un enregistrement de total
        /// </summary>
        public static string ExtractCurrencyFromTotalRecord(string totalRecord)
        {
            // The currency occupies 50–52 in total records and is trimmed of its padding.
            return string.IsNullOrEmpty(totalRecord) ? string.Empty : totalRecord.Substring(50, 3).Trim();
        }

        /// <summary>
        /// Diminue le numero de transaction d'un enregistrement partiel
        /// </summary>
        public static string DecreaseTransactionNumberFromPartialRecord(string partialRecord)
        {
            if (string.IsNullOrEmpty(partialRecord))
            {
                return string.Empty;
            }

            // Used after a removal to renumber the records that follow, so "000004" at 37–42
            // becomes "000003". Everything before offset 37 and from 43 on is copied unchanged.
            var number = int.Parse(partialRecord.Substring(37, 6), CultureInfo.InvariantCulture) - 1;
            return partialRecord.Substring(0, 37)
                   + BaseRecordBuilder.PadString(number.ToString(CultureInfo.InvariantCulture), 6, Padding.LeftZeroes)
                   + partialRecord.Substring(43);
        }

        #endregion From total record

        #endregion Extractions

        private static string GetBillerEntityName(DDConfig config)
        {
            // Without a company name, the biller is named by family name then given name, joined
            // with one space.
            if (string.IsNullOrWhiteSpace(config.BillerCompanyName))
            {
                return $"{config.BillerFamilyName} {config.BillerGivenName}";
            }

            return config.BillerCompanyName;
        }

        private static string CanonicalizeBvrNumber(string number)
        {
            // Null or blank input is passed back unchanged.
            if (string.IsNullOrWhiteSpace(number))
            {
                return number;
            }

            // Accepts the dashed form: one or two digits, a dash, one to six digits, a dash, and
            // one final digit.
            var bvrNumberPattern = new Regex(@"^([0-9]{1,2})-([0-9]{1,6})-([0-9])$");
            var match = bvrNumberPattern.Match(number);
            if (match.Success)
            {
                // Each part is zero-padded to a fixed width, giving 2 + 6 + 1 = 9 digits, which
                // fills the 9-character header field; for example "1-234-5" becomes "010002345".
                return match.Groups[1].Value.PadLeft(2, '0')
                     + match.Groups[2].Value.PadLeft(6, '0')
                     + match.Groups[3].Value;
            }
            else
            {
                // Undashed input of 8 characters gets a leading zero to reach 9, so "12345678"
                // becomes "012345678"; undashed input of 9 characters is kept as it is.
                if (!number.Contains("-") && number.Length == 8)
                {
                    return "0" + number;
                }
                if (!number.Contains("-") && number.Length == 9)
                {
                    return number;
                }
                // Any other shape, such as a dashed value that does not fit the pattern or an
                // undashed one of another length, yields null.
                return null;
            }
        }
    }
}
