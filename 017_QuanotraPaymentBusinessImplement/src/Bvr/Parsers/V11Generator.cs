/*
 * Turns fixed-width v11 lines into BVR notifications and back. Each read cuts fields at fixed
 * offsets, converts amounts and dates through the private helpers and builds the notification
 * through IBvrNotificationFactory. It then attaches the line with WithV11Line, so every
 * notification returned carries the text it was read from or written to. GenerateLine writes
 * fields in the same order and at the same widths that GenerateFromType4Line reads them, so the
 * two must change together.
 */
using System;
using System.Globalization;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Bvr;

namespace Quanotra.Payment.Business.Implementation.Bvr.Parsers
{
    /// <summary>
    /// Reads and writes v11 records: type 3 (100 or 128 characters, amounts in CHF, dates yyMMdd)
    /// and type 4 (200 characters, with currencies, dates yyyyMMdd). Amounts are written in cents.
    /// Lines are written as type 4, and a written line reads back to the same values.
    /// </summary>
    internal class V11Generator
    {
        /// <summary>
        /// The fields GenerateLine writes fill only the first 126 characters; the rest up to 200 is
        /// padding.
        /// </summary>
        private const int Type4Length = 200;

        /// <summary>
        /// The line needs at least 100 characters, because the last field read is the tax amount at
        /// offsets 96 to 99; a shorter line makes Substring throw.
        /// </summary>
        public IBvrNotification GenerateFromType3Line(IUserConfig config, string identification, string line)
        {
            // Third digit of the transaction type: 2 credit, 5 reversal, 8 correction.
            var kind = line[2];
            // Offsets: 0–1 transaction code, 3–11 client number, 12–38 reference, 39–48 amount in
            // cents, 59–76 three yyMMdd dates, 86 rejection code and 96–99 tax in cents. A '8' in
            // position 2 gives a notification that is neither credit nor reversal.
            var bvr = InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
                identification,
                line.Substring(0, 2),
                null,
                kind == '2',
                kind == '5',
                line.Substring(3, 9),
                line.Substring(12, 27),
                "CHF",
                ParseCents(line.Substring(39, 10)),
                null,
                null,
                ParseDate(line.Substring(59, 6), "yyMMdd"),
                ParseDate(line.Substring(65, 6), "yyMMdd"),
                ParseDate(line.Substring(71, 6), "yyMMdd"),
                line.Substring(86, 1),
                "CHF",
                ParseCents(line.Substring(96, 4)));

            return InterfaceProvider.Provide<IBvrNotificationFactory>().WithV11Line(bvr, line);
        }

        /// <summary>
        /// The line needs at least 126 characters, because the tax at offsets 120 to 125 is the
        /// last field read.
        /// </summary>
        public IBvrNotification GenerateFromType4Line(IUserConfig config, string identification, string line)
        {
            // Third character: 1 credit, 2 reversal, 3 correction.
            var kind = line[2];
            // Offsets match GenerateLine: 0–1 code, 6–14 client number, 15–41 reference, 42–44
            // currency, 45–56 amount, 92–115 three yyyyMMdd dates, 116 rejection, 117–119 tax
            // currency and 120–125 tax. Offsets 3–5 and 57–91 are not read.
            var bvr = InterfaceProvider.Provide<IBvrNotificationFactory>().Create(
                identification,
                line.Substring(0, 2),
                null,
                kind == '1',
                kind == '2',
                line.Substring(6, 9),
                line.Substring(15, 27),
                line.Substring(42, 3),
                ParseCents(line.Substring(45, 12)),
                null,
                null,
                ParseDate(line.Substring(92, 8), "yyyyMMdd"),
                ParseDate(line.Substring(100, 8), "yyyyMMdd"),
                ParseDate(line.Substring(108, 8), "yyyyMMdd"),
                line.Substring(116, 1),
                line.Substring(117, 3),
                ParseCents(line.Substring(120, 6)));

            return InterfaceProvider.Provide<IBvrNotificationFactory>().WithV11Line(bvr, line);
        }

        /// <summary>
        /// Writes the notification as a type 4 record and returns it with that line.
        /// </summary>
        public IBvrNotification GenerateLine(IUserConfig config, IBvrNotification bvr)
        {
            // Credit is checked first. A notification that is neither a credit nor a reversal,
            // including one with a null ReversalIndicator, is written as '3'.
            var kind = bvr.IsCredit ? "1" : bvr.ReversalIndicator == true ? "2" : "3";
            // The widths add up to 126 (2+1+3+9+27+3+12+35+8+8+8+1+3+6). The code is padded and
            // then cut to two characters, so "1" becomes "01" and "123" becomes "12". A missing
            // rejection code is written as '0', and a missing tax currency falls back to the main
            // currency.
            var line =
                (bvr.TransactionCode ?? "01").PadLeft(2, '0').Substring(0, 2) +
                kind +
                "000" +
                (bvr.ClientBvrNumber ?? "").PadLeft(9, '0') +
                (bvr.BvrReferenceNumber ?? "").PadLeft(27, '0') +
                (bvr.Currency ?? "CHF") +
                FormatCents(bvr.Amount, 12) +
                new string(' ', 35) +
                FormatDate(bvr.SubmissionDate) +
                FormatDate(bvr.ProcessingDate) +
                FormatDate(bvr.AccountingDate) +
                (string.IsNullOrEmpty(bvr.RejectionCode) ? "0" : bvr.RejectionCode.Substring(0, 1)) +
                (bvr.TaxCurrency ?? bvr.Currency ?? "CHF") +
                FormatCents(bvr.TaxAmount ?? 0M, 6);

            // The 126 characters are padded with spaces to Type4Length before the line is
            // attached.
            return InterfaceProvider.Provide<IBvrNotificationFactory>().WithV11Line(bvr, line.PadRight(Type4Length));
        }

        private static decimal ParseCents(string cents)
        {
            // NumberStyles.None accepts digits only, so a sign, a point or a space in the field
            // throws. "0000012345" reads as 12345 and gives 123.45.
            return decimal.Parse(cents, NumberStyles.None, CultureInfo.InvariantCulture) / 100M;
        }

        private static DateTime? ParseDate(string date, string format)
        {
            // An unset date is written as zeros.
            if (date.Trim('0', ' ').Length == 0)
            {
                // A field of zeros or blanks, such as "000000", means that no date was set.
                return null;
            }

            // Any other text must match the format exactly, or ParseExact throws FormatException.
            return DateTime.ParseExact(date, format, CultureInfo.InvariantCulture);
        }

        private static string FormatCents(decimal amount, int length)
        {
            // Math.Round with no mode rounds halves to even. 1.005 becomes 100.5 cents and rounds
            // to 100. 12.34 becomes "1234" and is padded to "000000001234" for width 12.
            return decimal.ToInt64(Math.Round(amount * 100M)).ToString(CultureInfo.InvariantCulture).PadLeft(length, '0');
        }

        private static string FormatDate(DateTime? date)
        {
            // A missing date is written as eight zeros, which ParseDate reads back as null.
            return date.HasValue ? date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "00000000";
        }
    }
}
