/*
 * Turns DTA files into payment models. Each file's bytes are decoded as Windows-1252 text and
 * split into CRLF-separated records, with empty ones dropped. The records are grouped by the
 * DtaExtensions helpers, and each group is mapped to an atomic payment. A file that throws
 * anywhere in that chain is logged and listed by name as invalid, while the remaining files are
 * still parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Dta;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Dta.Parsers
{
	internal class DtaFilesParser
	{
		private readonly IDtaFileFactory DtaFactory;

		public DtaFilesParser()
		{
			DtaFactory = InterfaceProvider.Provide<IDtaFileFactory>();
		}

		public Tuple<IEnumerable<IDtaFile>, IEnumerable<string>> Parse(IUserConfig config, IEnumerable<IFile> files)
		{
			var dtaFiles = new List<IDtaFile>();
			var invalidFiles = new List<string>();

			foreach (var file in files)
			{
				try
				{
					dtaFiles.Add(ParseFile(config, file));
				}
				catch (Exception)
				{
					invalidFiles.Add(file.FileName);
					InterfaceProvider.Provide<ILogger>().WriteLine(config, $"Business::Dta - File {file.FileName} does not have a valid dta format and is ignored");
				}
			}

			return new Tuple<IEnumerable<IDtaFile>, IEnumerable<string>>(dtaFiles, invalidFiles);
		}

		private IDtaFile ParseFile(IUserConfig config, IFile file)
		{
			var sFile = file.Content.ToWin1252String();

			var factory = InterfaceProvider.Provide<IDtaFileFactory>();
			// ToList forces the lazy Select here, so parsing errors surface inside Parse's try
			// block rather than when the result is later enumerated.
			var atomicPayments = ExtractPayments(sFile.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)).ToList();

			return factory.Create(file.FileName, atomicPayments);
		}

		#region Atomic Payment

		private IEnumerable<IAtomicPayment> ExtractPayments(IEnumerable<string> lines)
		{
			return lines.GroupAtomicPayments().Select(group => ExtractPayment(group));
		}

		/// <summary>
		/// Any single extraction throwing, such as an unparsable amount or date or a duplicated
		/// record type, abandons the whole file.
		/// </summary>
		private IAtomicPayment ExtractPayment(IEnumerable<string> group)
		{
			var factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();

			// Unique Identification
			var identification = group.ExtractIdentification();

			// Debitor
			var debtor = group.ExtractDebtor();

			// Creditor
			var creditor = group.ExtractCreditor();

			// Amount
			var amount = group.ExtractAmount();

			// Currency
			var currency = group.ExtractCurrency();

			// Remittance information
			var remmitance = group.ExtractRemittanceInformation();

			// Requested Date
			var requestedDate = group.ExtractRequestedDate();

			// Charge Bearer
			var chargeBearer = group.ExtractChargeBearer();

			// Reason
			var reason = group.ExtractReason();

			return factory.Create(identification, "", debtor, creditor, amount, currency, remmitance, requestedDate, null, chargeBearer, null, null, reason);
		}

		#endregion
	}
}
