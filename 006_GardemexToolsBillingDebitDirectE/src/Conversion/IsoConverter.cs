using System;
using System.Globalization;
using System.Linq;

using Gardemex.Tools.Billing.DebitDirect.Engine.Model;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Conversion
{
    /// <summary>
    /// Reads the fixed-width records that DDOrderBuilder writes back into a DebitDirectOrder, so
    /// the pain.008 export always mirrors the order file.
    /// </summary>
    internal sealed class IsoConverter
    {
        public DebitDirectOrder Convert(DDFile file)
        {
            // The creditor is the same for the whole file: header of the first order, address from
            // the biller fields of its first transaction.
            var header = file.Orders.First().HeaderRecord;
            var first = file.Orders.First().PartialRecords.First();
            var creditor = new Party(
                Field(header, 50, 35),
                GetAddress(first, 616),
                GetAccount(Field(header, 85, 21)),
                GetAgent(Field(header, 85, 21), Field(header, 109, 9)));
            var localInstrument = Field(header, 106, 3) == "B2B" ? "DDB2B" : "DDCOR1";

            var transactions = from order in file.Orders
                               from record in order.PartialRecords
                               select new AtomicDebitDirect(
                                   record.Substring(33, 2) + record.Substring(37, 6),
                                   new Party(
                                       Field(record, 122, 35),
                                       GetAddress(record, 192),
                                       GetAccount(Field(record, 262, 21)),
                                       GetAgent(Field(record, 262, 21), null)),
                                   DDOrderBuilder.ExtractAmountFromPartialRecord(record),
                                   order.Currency,
                                   new RemittanceInformation(GetMessage(record), Field(record, 87, 27), null, null),
                                   DateTime.ParseExact(order.DueDate.ToString("000000"), "yyMMdd", CultureInfo.InvariantCulture),
                                   localInstrument);

            return new DebitDirectOrder(
                Guid.NewGuid(),
                file.Orders.First().SenderId, // RS-PID
                ChargesType.SLEV,
                creditor,
                transactions.ToList());
        }

        /// <summary>
        /// Address line (35), ZIP (10) and city (25) in a row from the given offset.
        /// </summary>
        private static Address GetAddress(string record, int offset)
        {
            return new Address(Field(record, offset, 35), null, Field(record, offset + 35, 10), Field(record, offset + 45, 25), null, null, null);
        }

        private static Account GetAccount(string account)
        {
            return IsIban(account) ? new Account(account, null) : new Account(null, account);
        }

        /// <summary>
        /// The bank clearing number is read from a Swiss IBAN (characters 5 to 9), as for LSV+.
        /// </summary>
        private static FinancialInstitution GetAgent(string account, string bvrNumber)
        {
            var clearing = IsIban(account) ? account.Substring(4, 5).TrimStart('0') : null;
            return new FinancialInstitution(null, null, null, clearing == null ? null : "CHBCC", clearing, bvrNumber);
        }

        private static string GetMessage(string record)
        {
            var lines = Enumerable.Range(0, 4).Select(i => Field(record, 402 + i * 35, 35)).Where(l => l != null);
            return lines.Any() ? string.Join(" ", lines) : null;
        }

        private static bool IsIban(string account)
        {
            return account != null && account.Length > 9 && char.IsLetter(account[0]) && char.IsLetter(account[1]);
        }

        /// <summary>
        /// A trimmed field, or null when it is blank.
        /// </summary>
        private static string Field(string record, int offset, int length)
        {
            var value = record.Substring(offset, length).Trim();
            return value.Length == 0 ? null : value;
        }
    }
}
