/*
 * Builds and parses fixed-width LSV+ records: debit records of type 875 and a total record of type
 * 890, each field padded by BaseRecordBuilder. The extract and decrease methods read fields back
 * by fixed offsets, so they depend on these layouts; changing any field width shifts those
 * offsets. Each parser returns a default on empty input, which lets LsvFile treat a new file as
 * having a zero total.
 */
using Gardemex.Tools.Billing.Shared.Xml;
using System;
using System.Globalization;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public sealed class LsvRecordBuilder
    {
        public static string BuildPartialRecord(
          LsvConfig config,
          int inputSequence)
        {
            // The sequence number sits at offset 36 (7 digits) and the amount at offset 51 (12
            // characters). The record totals 588 characters when PadMessage yields four
            // 35-character lines.
            return "875" + "0" + BaseRecordBuilder.PadString(config.LsvMode, 1, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.LsvProcessingDate.ToString("yyyyMMdd"), 8, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.LsvDebNum, 5, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.LsvCreationDate.ToString("yyyyMMdd"), 8, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.LsvCrNum, 5, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.LsvSenderId, 5, Padding.RightSpaces) + BaseRecordBuilder.PadString(inputSequence.ToString(CultureInfo.InvariantCulture), 7, Padding.LeftZeroes) + BaseRecordBuilder.PadString(config.LsvSenderId, 5, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.Currency, 3, Padding.RightSpaces) + BaseRecordBuilder.PadDecimalWithComma(config.TotalAmount, 12) + BaseRecordBuilder.PadString(config.LsvCrAccount, 34, Padding.RightSpaces) + BaseRecordBuilder.PadString(BaseExtractor.GetBillerEntityName(config), 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.BillerAddress1, 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.BillerZip + " " + config.BillerCity, 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.BillerCountry, 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.LsvDebAccount, 34, Padding.RightSpaces) + BaseRecordBuilder.PadString(BaseExtractor.GetPayerEntityName(config), 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.PayerAddress1, 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.PayerZip + " " + config.PayerCity, 35, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.PayerCountry, 35, Padding.RightSpaces) + BaseRecordBuilder.PadMessage(config.LsvMessage, 4, 35) + "A" + BaseRecordBuilder.PadString(config.EsrReferenceNumber, 27, Padding.RightSpaces) + BaseRecordBuilder.PadString(config.EsrCustomerNumber, 9, Padding.RightSpaces);
        }

        public static string BuildTotalRecord(
          int inputSequence,
          System.DateTime creationDate,
          string senderId,
          string currency,
          decimal totalAmount)
        {
            // The layout is: type at 0–3, date at 4–11, sender at 12–16, sequence at 17–23,
            // currency at 24–26, and amount at 27–42, for 43 characters in all.
            return "890" + "0" + BaseRecordBuilder.PadString(creationDate.ToString("yyyyMMdd"), 8, Padding.RightSpaces) + BaseRecordBuilder.PadString(senderId, 5, Padding.RightSpaces) + BaseRecordBuilder.PadString(inputSequence.ToString(CultureInfo.InvariantCulture), 7, Padding.LeftZeroes) + BaseRecordBuilder.PadString(currency, 3, Padding.RightSpaces) + BaseRecordBuilder.PadDecimalWithComma(totalAmount, 16);
        }

        /// <summary>
        /// The decimal comma is turned into a dot for the invariant-culture parse; for example,
        /// "1234,50" reads as 1234.50.
        /// </summary>
        public static decimal ExtractAmountFromTotalRecord(string totalRecord) => string.IsNullOrEmpty(totalRecord) ? 0.0M : decimal.Parse(totalRecord.Substring(27, 16).Replace(",", "."), CultureInfo.InvariantCulture);

        /// <summary>
        /// Empty input gives the default DateTime.
        /// </summary>
        public static System.DateTime ExtractCreationDateFromTotalRecord(string totalRecord) => string.IsNullOrEmpty(totalRecord) ? new System.DateTime() : System.DateTime.ParseExact(totalRecord.Substring(4, 8), "yyyyMMdd", CultureInfo.InvariantCulture);

        public static string ExtractSenderIdFromTotalRecord(string totalRecord) => string.IsNullOrEmpty(totalRecord) ? "" : totalRecord.Substring(12, 5).Trim();

        public static string ExtractCurrencyFromTotalRecord(string totalRecord) => string.IsNullOrEmpty(totalRecord) ? "" : totalRecord.Substring(24, 3).Trim();

        public static string DecreaseTransactionNumberFromPartialRecord(string partialRecord)
        {
            if (string.IsNullOrEmpty(partialRecord))
                return "";
            // Only the 7-digit sequence changes; for example, 0000005 becomes 0000004, and the
            // rest of the record is copied unchanged.
            int transactionNumber = int.Parse(partialRecord.Substring(36, 7), CultureInfo.InvariantCulture) - 1;
            return partialRecord.Substring(0, 36) + BaseRecordBuilder.PadString(transactionNumber.ToString(CultureInfo.InvariantCulture), 7, Padding.LeftZeroes) + partialRecord.Substring(43);
        }

        /// <summary>
        /// The amount is read from offsets 51–62, the field written by PadDecimalWithComma with
        /// width 12.
        /// </summary>
        public static decimal ExtractAmountFromPartialRecord(string partialRecord) => string.IsNullOrEmpty(partialRecord) ? 0.0M : decimal.Parse(partialRecord.Substring(51, 12).Replace(",", "."), CultureInfo.InvariantCulture);
    }
}
