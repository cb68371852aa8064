/*
 * Extension methods that read DTA payments out of fixed-width text records. The lines are first
 * cut into payment groups that each start at a "01" record. Every other extraction then picks one
 * record inside a group by its two-digit line type and slices columns from it. The transaction
 * type in columns 48–50 of the 01 record selects which record and layout is read, and unknown
 * types give null. Results are built through factories from InterfaceProvider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Dta.Parsers
{
	internal static class DtaExtensions
	{
		#region Atomic Payment Groups

		/// <summary>
		/// Lines before the first 01 record form their own group, and each 01 record opens a new
		/// one; for example types 01,02,03,01,02 give groups of three and two lines. Empty groups
		/// and groups whose first line has type 890 are dropped.
		/// </summary>
		public static IEnumerable<IEnumerable<string>> GroupAtomicPayments(this IEnumerable<string> lines)
		{
			var groups = new List<List<string>>();
			var group = new List<string>();

			foreach (var line in lines)
			{
				var lineType = line.ExtractLineType();
				if (lineType == "01")
				{
					groups.Add(group);
					group = new List<string>();
				}

				group.Add(line);
			}

			groups.Add(group);

			return groups.Where(paymentGroup => paymentGroup.Count > 0 && paymentGroup.ElementAt(0).Field(48, 3) != "890");
		}

		#endregion

		#region Fields From A Group

		public static string ExtractIdentification(this IEnumerable<string> lines)
		{
			return lines.Line(1).Field(53, 16);
		}

		public static DateTime ExtractRequestedDate(this IEnumerable<string> lines)
		{
			var date = lines.Line(1).Field(2, 6);
			if (date == "000000")
			{
				// Types 830, 832 and 836 carry the value date after the debit account.
				date = lines.Line(1).Field(93, 6);
			}
			return DateTime.ParseExact(date, "yyMMdd", CultureInfo.InvariantCulture);
		}

		public static string ExtractCurrency(this IEnumerable<string> lines)
		{
			return lines.Line(1).Field(99, 3);
		}

		/// <summary>
		/// The field starts at column 102 and is 12 characters wide for 826 and 827, otherwise 15.
		/// A decimal comma becomes a point before invariant parsing, so "1234,50" gives 1234.50.
		/// </summary>
		public static decimal ExtractAmount(this IEnumerable<string> lines)
		{
			int characters = 0;
			var transactionType = lines.ExtractTransactionType();
			if (transactionType == "826" || transactionType == "827")
			{
				characters = 12;
			}
			else
			{
				characters = 15;
			}

			// In case there is trading cents
			var amount = lines.Line(1).Field(102, characters).Replace(',', '.');
			return decimal.Parse(amount, NumberStyles.Any, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Any value other than "1", blank included, falls back to "Payment".
		/// </summary>
		public static string ExtractReason(this IEnumerable<string> lines)
		{
			var reason = lines.Line(1).Field(51, 1);
			if (reason == "1")
			{
				return "Salary";
			}

			return "Payment";
		}

		/// <summary>
		/// A group without a 05 record, or with an unknown code, gives null.
		/// </summary>
		public static string ExtractChargeBearer(this IEnumerable<string> lines)
		{
			var feesStatus = lines.Line(5)?.Field(108, 1);

			switch (feesStatus)
			{
				case "0":
					return ChargeBearers.BorneByDebtor;
				case "1":
					return ChargeBearers.BorneByCreditor;
				case "2":
					return ChargeBearers.Shared;
				default:
					return null;
			}
		}

		/// <summary>
		/// Type 826 carries a 27-character reference; the others hold free text whose slice is a
		/// whole number of chunks (112 = 4 × 28, 120 = 4 × 30, 105 = 3 × 35).
		/// </summary>
		public static IRemittanceInformation ExtractRemittanceInformation(this IEnumerable<string> lines)
		{
			var factory = InterfaceProvider.Provide<IRemittanceInformationFactory>();

			var communication = "";

			var transactionType = lines.ExtractTransactionType();

			switch (transactionType)
			{
				case "826":
					var reference = lines.Line(3).Field(94, 27);
					return factory.CreateFromReferenceNumber(reference);

				case "827":
					communication = lines.Line(4)?.Substring(2, 112).ExtractUnstructured(4, 28);
					return factory.CreateFromCommunication(communication);

				case "830":
					communication = lines.Line(5)?.Substring(2, 120).ExtractUnstructured(4, 30);
					return factory.CreateFromCommunication(communication);

				case "832":
					communication = lines.Line(4)?.Substring(2, 120).ExtractUnstructured(4, 30);
					return factory.CreateFromCommunication(communication);

				case "836":
					communication = lines.Line(5).Substring(3, 105).ExtractUnstructured(3, 35);
					return factory.CreateFromCommunication(communication);

				default:
					return null;
			}
		}

		#endregion

		#region Parties

		/// <summary>
		/// For an unknown type the address tuple is null, so both name and address are passed as
		/// null.
		/// </summary>
		public static IParty ExtractDebtor(this IEnumerable<string> lines)
		{
			var factory = InterfaceProvider.Provide<IPartyFactory>();

			var address = lines.ExtractDebtorAddress();
			var account = lines.ExtractDebtorAccount();
			var institution = lines.ExtractDebtorFinancialInstitution();

			return factory.Create(address?.Item1, address?.Item2, account, institution);
		}

		public static IParty ExtractCreditor(this IEnumerable<string> lines)
		{
			var factory = InterfaceProvider.Provide<IPartyFactory>();

			var address = lines.ExtractCreditorAddress();
			var account = lines.ExtractCreditorAccount();
			var institution = lines.ExtractCreditorFinancialInstitution();

			return factory.Create(address?.Item1, address?.Item2, account, institution);
		}

		#endregion

		#region Parties Elements

		/// <summary>
		/// Nearly every per-type switch in this class branches on this value.
		/// </summary>
		public static string ExtractTransactionType(this IEnumerable<string> lines)
		{
			return lines.Line(1).Field(48, 3);
		}

		#region Accounts

		private static IAccount ExtractDebtorAccount(this IEnumerable<string> lines)
		{
			var factory = InterfaceProvider.Provide<IAccountFactory>();

			var accountNumber = lines.Line(1).Field(69, 24);

			if (accountNumber.IsIban())
			{
				return factory.CreateFromIban(accountNumber);
			}

			return factory.CreateFromNumber(accountNumber);
		}

		/// <summary>
		/// For 827, a value without a CH or LI prefix leaves the switch and reaches the
		/// plain-number call at the end; 832 has no separate creditor account.
		/// </summary>
		private static IAccount ExtractCreditorAccount(this IEnumerable<string> lines)
		{
			var factory = InterfaceProvider.Provide<IAccountFactory>();

			var account = "";

			var transactionType = lines.ExtractTransactionType();

			switch (transactionType)
			{
				case "826":
					account = lines.Line(3).Field(5, 9);
					return factory.CreateFromNumber(account);

				case "827":
					account = lines.Line(3).Field(5, 27);
					if (account.IsIban())
					{
						return factory.CreateFromIban(account);
					}
					break;

				case "830":
					account = lines.Line(4).Field(5, 21);
					return factory.CreateFromNumber(account);

				case "832":
					// In this case the account is the same than the debitor's account.
					return null;

				case "836":
					account = lines.Line(3).Field(73, 34);
					return factory.CreateFromIban(account);

				default:
					return null;
			}

			return factory.CreateFromNumber(account);
		}

		#endregion

		#region Addresses

		/// <summary>
		/// Each layout is a slice plus chunk count and width, where the first chunk is the name:
		/// for 826 the 80 characters become a 20-character name and 60 address characters.
		/// </summary>
		private static Tuple<string, IAddress> ExtractDebtorAddress(this IEnumerable<string> lines)
		{
			var transactionType = lines.ExtractTransactionType();

			switch (transactionType)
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

		/// <summary>
		/// The record holding the creditor varies by type: 03 for 826, 827 and 832, 04 for 830 and
		/// 836.
		/// </summary>
		private static Tuple<string, IAddress> ExtractCreditorAddress(this IEnumerable<string> lines)
		{
			var transactionType = lines.ExtractTransactionType();

			switch (transactionType)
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

		#endregion

		#region Financial Institution

		private static IFinancialInstitution ExtractDebtorFinancialInstitution(this IEnumerable<string> lines)
		{
			return InterfaceProvider.Provide<IFinancialInstitutionFactory>().CreateFromBankCode(BankCodeTypes.Switzerland, lines.Line(1).Field(31, 7));
		}

		private static IFinancialInstitution ExtractCreditorFinancialInstitution(this IEnumerable<string> lines)
		{
			var factory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

			var transactionType = lines.ExtractTransactionType();

			switch (transactionType)
			{
				case "826":
					return null;

				case "827":
					var bankCode = lines.Line(1).Field(8, 12);
					return factory.CreateFromBankCode(bankCode != null ? BankCodeTypes.Switzerland : null, bankCode);

				case "830":
					switch (lines.Line(3).Field(2, 1))
					{
						case "A":
							return factory.CreateFromBic(lines.Line(3).Field(27, 24));
						case "D":
							var adress = lines.Line(3).Substring(27, 96).ExtractAddress(4, 24);
							return factory.CreateFromGeneralities(adress?.Item1, adress?.Item2);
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
							var adress = lines.Line(3).Substring(3, 70).ExtractAddress(2, 35);
							return factory.CreateFromGeneralities(adress?.Item1, adress?.Item2);
					}
					return null;

				default:
					return null;
			}
		}

		private static Tuple<string, IAddress> ExtractAddress(this string line, int linesNumber, int lineWidth)
		{
			var factory = InterfaceProvider.Provide<IAddressFactory>();

			var name = line.Field(0, lineWidth);
			var address = line.Substring(lineWidth).ExtractUnstructured(linesNumber - 1, lineWidth);

			var unstructured = factory.CreateUnstructured(address);

			return new Tuple<string, IAddress>(name, unstructured);
		}

		/// <summary>
		/// Each chunk is trimmed; a blank chunk becomes null, which Join writes as an empty line.
		/// </summary>
		private static string ExtractUnstructured(this string line, int linesNumber, int lineWidth)
		{
			var unstructured = line.SplitIntoChunks(lineWidth);
			return string.Join("\n", unstructured.Select(l => l.Field(0, -1)));
		}

		#endregion

		#endregion

		#region Binary Manipulations

		private static string ExtractLineType(this string header)
		{
			return header.Field(0, 2);
		}

		/// <summary>
		/// Prefixing 0 only fits single-digit numbers, so Line(3) matches records starting "03". It
		/// returns null when no such record exists and throws on duplicates, which makes the parser
		/// reject the file.
		/// </summary>
		private static string Line(this IEnumerable<string> lines, int lineNumber)
		{
			var lineNumberStr = $"0{lineNumber}";
			var l = lines.Where(line => line.ExtractLineType() == lineNumberStr).ToList();

			// Get the line we want in the list if there is only one
			if (l.Count() == 1)
			{
				return l.ElementAt(0);
			}
			if (l.Count() == 0)
			{
				return null;
			}

			throw new ArgumentException("Cannot have more than one line with a specific line number");
		}

		private static bool IsIban(this string account)
		{
			if (account.StartsWith("CH") || account.StartsWith("LI"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Count -1 takes the rest of the string. An empty or whitespace result becomes null, so
		/// callers test for null rather than blanks. A line shorter than startIndex + count makes
		/// Substring throw.
		/// </summary>
		private static string Field(this string input, int startIndex = 0, int count = -1)
		{
			var s = "";

			if (count == -1)
			{
				s = input.Substring(startIndex, input.Length - startIndex).Trim(' ');
			}
			else
			{
				s = input.Substring(startIndex, count).Trim(' ');
			}

			if (string.IsNullOrWhiteSpace(s))
			{
				return null;
			}

			return s;
		}

		#endregion
	}
}
