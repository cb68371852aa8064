/*
 * Reads fixed-width DTA payment records. GroupAtomicPayments splits the record stream into one
 * group per payment, each starting at an "01" record, and the other public methods read single
 * values from such a group. Every lookup goes through Line, which finds the record whose first two
 * characters hold the wanted number, and Field, which cuts a fixed column range, trims spaces and
 * turns blanks into null. Most positions depend on the transaction type in columns 48 to 50 of
 * record 01, so the per-type readers switch on it and return null for types they don't handle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Dta
{
    internal static class DtaExtensions
    {
        public static IEnumerable<IEnumerable<string>> GroupAtomicPayments(this IEnumerable<string> lines)
        {
            // The first group starts empty and is closed by the first "01" record, so records
            // 01,02,03,01,02 give the groups [], [01,02,03] and [01,02]. Records that come before
            // the first "01" form a group of their own.
            var groups = new List<List<string>>();
            var currentGroup = new List<string>();

            foreach (var line in lines)
            {
                if (line.ExtractLineType() == "01")
                {
                    groups.Add(currentGroup);
                    currentGroup = new List<string>();
                }
                currentGroup.Add(line);
            }

            groups.Add(currentGroup);

            // Empty groups are removed, and so are groups whose first record has transaction type
            // "890". A blank type field yields null and is kept.
            return groups.Where(group => group.Count > 0 && group.ElementAt(0).Field(48, 3) != "890");
        }

        public static string ExtractIdentification(this IEnumerable<string> lines)
        {
            // The identification is 16 characters from column 53 of record 01, or null if blank.
            return lines.Line(1).Field(53, 16);
        }

        public static DateTime ExtractRequestedDate(this IEnumerable<string> lines)
        {
            // The "Einzugsdatum" (requested date) in the dta standard refers to the date
            // at which the debitor's account will be debited (even though it is called
            // "Einzug"(draw) whereas it is really a money credit)
            var date = lines.Line(1).Field(2, 6);
            if (date == "000000")
            {
                // Types 830, 832 and 836 carry the value date after the debit account.
                date = lines.Line(1).Field(93, 6);
            }
            // The six digits are read as a two-digit year, month and day under the invariant
            // culture. Anything else, including a null field, makes ParseExact throw, which
            // DtaParser wraps as a processing error.
            return DateTime.ParseExact(date, "yyMMdd", CultureInfo.InvariantCulture);
        }

        public static string ExtractCurrency(this IEnumerable<string> lines)
        {
            // The currency code is three characters from column 99 of record 01.
            return lines.Line(1).Field(99, 3);
        }

        public static decimal ExtractAmount(this IEnumerable<string> lines)
        {
            var length = 0;
            var transactionType = lines.ExtractTransactionType();
            // Types 826 and 827 have a 12-character amount field and all others 15; both start at
            // column 102.
            if (transactionType == "826" || transactionType == "827")
                length = 12;
            else
                length = 15;

            // A decimal comma is turned into a dot before invariant parsing, so "000000123,45"
            // parses as 123.45.
            return decimal.Parse(lines.Line(1).Field(102, length).Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public static string ExtractReason(this IEnumerable<string> lines)
        {
            // Only "1" in column 51 means salary; any other value, blank included, gives
            // "Payment".
            var reason = lines.Line(1).Field(51, 1);
            if (reason == "1")
                return "Salary";

            return "Payment";
        }

        public static string ExtractChargeBearer(this IEnumerable<string> lines)
        {
            // With no 05 record, Line returns null and ?. yields null, which ends in the default
            // case.
            switch (lines.Line(5)?.Field(108, 1))
            {
                // Fee paid by debitor ("Portoschlüssel")
                case "0":
                    return ChargeBearers.BorneByDebtor;
                // Fee paid by creditor
                case "1":
                    return ChargeBearers.BorneByCreditor;
                // Must be "shared"
                case "2":
                    return ChargeBearers.Shared;
                default:
                    // Unknown or blank codes leave the charge bearer unset.
                    return null;
            }
        }

        public static IRemittanceInformation ExtractRemittanceInformation(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IRemittanceInformationFactory>();
            string communication = "";

            var transactionType = lines.ExtractTransactionType();
            switch (transactionType)
            {
                case "826":
                    // Type 826 carries a structured 27-character reference at column 94 of record
                    // 03, so it builds a reference-based remittance instead of free text.
                    var reference = lines.Line(3).Field(94, 27);
                    return factory.CreateFromReferenceNumber(reference);
                case "827":
                    // Each slice length is rows times width: here 4 × 28 = 112, cut into
                    // 28-character rows. 830 and 832 use 4 × 30 = 120 and 836 uses 3 × 35 = 105. A
                    // missing record leaves the communication null.
                    communication = lines.Line(4)?.Substring(2, 112).ExtractUnstructured(4, 28);
                    break;
                case "830":
                    communication = lines.Line(5)?.Substring(2, 120).ExtractUnstructured(4, 30);
                    break;
                case "832":
                    communication = lines.Line(4)?.Substring(2, 120).ExtractUnstructured(4, 30);
                    break;
                case "836":
                    communication = lines.Line(5).Substring(3, 105).ExtractUnstructured(3, 35);
                    return factory.CreateFromCommunication(communication);
                default:
                    // Transaction types not listed have no remittance information.
                    return null;
            }
            return factory.CreateFromCommunication(communication);
        }

        public static IParty ExtractDebtor(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IPartyFactory>();
            var debtorAddress = lines.ExtractDebtorAddress();
            var debtorAccount = lines.ExtractDebtorAccount();
            var debtorFinancialInstitution = lines.ExtractDebtorFinancialInstitution();

            // A null address tuple leaves both name and address null, while the account and
            // institution are still passed to the factory.
            return factory.Create(debtorAddress?.Item1, debtorAddress?.Item2, debtorAccount, debtorFinancialInstitution);
        }

        public static IParty ExtractCreditor(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IPartyFactory>();
            var creditorAddress = lines.ExtractCreditorAddress();
            var creditorAccount = lines.ExtractCreditorAccount();
            var creditorFinancialInstitution = lines.ExtractCreditorFinancialInstitution();

            return factory.Create(creditorAddress?.Item1, creditorAddress?.Item2, creditorAccount, creditorFinancialInstitution);
        }

        public static string ExtractTransactionType(this IEnumerable<string> lines)
        {
            return lines.Line(1).Field(48, 3);
        }

        private static IAccount ExtractDebtorAccount(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IAccountFactory>();
            // The debtor account always comes from columns 69 to 92 of record 01; a CH or LI
            // prefix decides between IBAN and plain number.
            var account =  lines.Line(1).Field(69, 24);

            if (account.IsIban())
                return factory.CreateFromIban(account);
            return factory.CreateFromNumber(account);
        }

        private static IAccount ExtractCreditorAccount(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IAccountFactory>();

            string account = "";
            // Each type keeps the creditor account in a different record and width: 826 a
            // 9-character number, 830 a 21-character number, 836 a 34-character IBAN, and 832 none
            // at all.
            switch (lines.ExtractTransactionType())
            {
                case "826":
                    account = lines.Line(3).Field(5, 9);
                    return factory.CreateFromNumber(account);
                case "827":
                    account = lines.Line(3).Field(5, 27);
                    // An 827 account starting with CH or LI is taken as an IBAN; otherwise the
                    // break leads to the number-based account after the switch.
                    if (account.IsIban())
                        return factory.CreateFromIban(account);
                    break;
                case "830":
                    account = lines.Line(4).Field(5, 21);
                    return factory.CreateFromNumber(account);
                case "832":
                    return null;
                case "836":
                    account = lines.Line(3).Field(73, 34);
                    return factory.CreateFromIban(account);
                default:
                    return null;
            }
            return factory.CreateFromNumber(account);
        }

        private static Tuple<string, IAddress> ExtractDebtorAddress(this IEnumerable<string> lines)
        {
            // Each block is a name followed by unstructured rows of one width: for 826,
            // Substring(2, 80) with width 20 gives a 20-character name and three 20-character
            // address rows.
            switch (lines.ExtractTransactionType())
            {
                case "826":
                    return lines.Line(2).Substring(2, 80).ExtractAddress(4, 20);
                case "827":
                    return lines.Line(2).Substring(2, 96).ExtractAddress(4, 24);
                case "830":
                case "832":
                    return lines.Line(2).Substring(14, 96).ExtractAddress(4, 24);
                case "836":
                    return lines.Line(2).Substring(14, 105).ExtractAddress(3, 35);
                default:
                    return null;
            }
        }

        private static Tuple<string, IAddress> ExtractCreditorAddress(this IEnumerable<string> lines)
        {
            // For 826, 827 and 830 the creditor address starts right after the creditor account
            // field in the same record.
            switch (lines.ExtractTransactionType())
            {
                case "826":
                    return lines.Line(3).Substring(14, 80).ExtractAddress(4, 20);
                case "827":
                    return lines.Line(3).Substring(32, 96).ExtractAddress(4, 24);
                case "830":
                    return lines.Line(4).Substring(26, 96).ExtractAddress(4, 24);
                case "832":
                    return lines.Line(3).Substring(26, 96).ExtractAddress(4, 24);
                case "836":
                    return lines.Line(4).Substring(2, 105).ExtractAddress(3, 35);
                default:
                    return null;
            }
        }

        private static IFinancialInstitution ExtractDebtorFinancialInstitution(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

            // For 'Einzug' type transactions, the bank code is always Swiss
            return factory.CreateFromBankCode(
                BankCodeTypes.Switzerland,
                lines.Line(1).Field(31, 7)
            );
        }

        private static IFinancialInstitution ExtractCreditorFinancialInstitution(this IEnumerable<string> lines)
        {
            var factory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

            string transactionType = lines.ExtractTransactionType();
            switch (transactionType)
            {
                case "826":
                    return null;
                case "827":
                    var bankCode = lines.Line(1).Field(8, 12);
                    // A blank code field gives null for both the bank code and its type.
                    return factory.CreateFromBankCode(bankCode != null ? BankCodeTypes.Switzerland : null, bankCode);
                case "830":
                    // Column 2 of record 03 selects how the creditor bank is given: "A" means a
                    // BIC, "D" a name and address block, and anything else gives no institution.
                    switch (lines.Line(3).Field(2, 1))
                    {
                        case "A":
                            return factory.CreateFromBic(lines.Line(3).Field(27, 24));
                        case "D":
                            var address = lines.Line(3).Substring(27, 96).ExtractAddress(4, 24);
                            return factory.CreateFromGeneralities(address?.Item1, address?.Item2);
                    }
                    return null;
                case "832":
                    return null;
                case "836":
                    switch (lines.Line(3).Field(2, 1))
                    {
                        case "A":
                            return factory.CreateFromBic(lines.Line(3).Field(3, 35));
                        case "D":
                            // For 836 the "D" block is a name and one address row of 35 characters
                            // each.
                            var address = lines.Line(3).Substring(3, 70).ExtractAddress(2, 35);
                            return factory.CreateFromGeneralities(address?.Item1, address?.Item2);
                    }
                    return null;
                default:
                    return null;
            }
        }

        private static Tuple<string, IAddress> ExtractAddress(this string line, int linesNumber, int lineWidth)
        {
            var factory = InterfaceProvider.Provide<IAddressFactory>();

            // For a width of 24 the name is the first 24 characters, and the rest of the slice is
            // cut into 24-character rows that become the unstructured address.
            var name = line.Field(0, lineWidth);
            var content = line.Substring(lineWidth).ExtractUnstructured(linesNumber - 1, lineWidth);
            var address = factory.CreateUnstructured(content);

            return new Tuple<string, IAddress>(name, address);
        }

        private static string ExtractUnstructured(this string line, int linesNumber, int lineWidth)
        {
            var chunks = line.SplitIntoChunks(lineWidth);
            // Each chunk is trimmed and a blank chunk becomes null, which string.Join writes as an
            // empty string, so an all-blank row still keeps its line break.
            return string.Join("\n", chunks.Select(l => l.Field()));
        }

        private static string ExtractLineType(this string header)
        {
            return header.Field(0, 2);
        }

        private static string Line(this IEnumerable<string> lines, int lineNumber)
        {
            // DTA standards specify that line numbers must have 2 digits ("02" instead of "2" for example)
            var lineNumberStr = string.Format(CultureInfo.InvariantCulture, "0{0}", lineNumber);

            var filteredLines = lines.Where(line => line.ExtractLineType() == lineNumberStr).ToList();
            // Exactly one match is returned and none gives null, so callers can use ?.; several
            // matches throw, which fails the whole file.
            if (filteredLines.Count() == 1)
                return filteredLines.ElementAt(0);

            if (filteredLines.Count() == 0)
                return null;

            throw new ArgumentException("Cannot have more than one line with a specific line number");
        }

        private static bool IsIban(this string account)
        {
            // Only the CH and LI prefixes count as IBANs; an account with any other prefix is
            // built as a plain number.
            return account.StartsWith("CH") || account.StartsWith("LI");
        }

        private static string Field(this string input, int startIndex = 0, int count = -1)
        {
            var result = "";

            // A count of -1 takes everything from startIndex to the end; Substring throws if the
            // record is shorter than the requested range.
            if (count == -1)
                result = input.Substring(startIndex, input.Length - startIndex).Trim(' ');
            else
                result = input.Substring(startIndex, count).Trim(' ');

            // Blank fields become null rather than an empty string, so callers compare against
            // null.
            if (string.IsNullOrWhiteSpace(result))
                return null;

            return result;
        }
    }
}
