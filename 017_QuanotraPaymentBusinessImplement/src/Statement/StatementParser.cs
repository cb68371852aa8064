/*
 * Turns camt.053 version 4 files into statement reports. Each file is deserialized, documents
 * without a statement list are skipped, each account statement becomes one report, and every
 * transaction detail under its entries becomes one statement. Any failure stops the whole parse
 * and surfaces as a single ParsingException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Statement;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;

namespace Quanotra.Payment.Business.Implementation.Statement
{
	/// <summary>
	/// Reads the camt.053 files of a classification: one statement report per account statement,
	/// with one statement per transaction of its entries.
	/// </summary>
	internal class StatementParser : IStatementParser
	{
		public IEnumerable<IStatementReport> Parse(IUserConfig config, IFileClassification files)
		{
			try
			{
				// ToList runs the whole query inside the try, so deserialization and factory
				// errors are caught here rather than later when the caller enumerates.
				return files
					.OfFormat(FileFormats.Camt053, "4")
					.Select(file => Utils.XmlExtensions.DeserializeXmlFile<Document>(XmlSerializers.Instance.Camt053v4, file))
					.Where(document => document.BkToCstmrStmt?.Stmt != null)
					.SelectMany(document => document.BkToCstmrStmt.Stmt)
					.Select(statement => ParseStatement(config, statement))
					.ToList();
			}
			catch (Exception e)
			{
				// The original exception is kept as the inner exception; no partial result is
				// returned.
				throw new ParsingException("Some of the received statement files could not be processed",
					ParsingException.Errors.StatementProcessingError, e);
			}
		}

		private static IStatementReport ParseStatement(IUserConfig config, AccountStatement4 statement)
		{
			// An entry with no details, or a detail with no transactions, adds nothing, so the
			// statement count equals the number of transaction details.
			var statements = (statement.Ntry ?? new ReportEntry4[0])
				.SelectMany(entry => (entry.NtryDtls ?? new EntryDetails3[0])
					.SelectMany(details => details.TxDtls ?? new EntryTransaction4[0])
					.Select(transaction => ParseTransaction(config, entry, transaction)))
				.ToList();

			// ElctrncSeqNb is cast to int; the period dates stay null when FrToDt is absent.
			return InterfaceProvider.Provide<IStatementReportFactory>().Create(
				statement.Id,
				(int)statement.ElctrncSeqNb,
				statement.Acct.ExtractOwner(config),
				statement.FrToDt?.FrDtTm,
				statement.FrToDt?.ToDtTm,
				statement.Bal.ExtractBalance(config),
				statements);
		}

		private static IStatement ParseTransaction(IUserConfig config, ReportEntry4 entry, EntryTransaction4 transaction)
		{
			// The transaction's own indicator wins over the entry's; anything other than CRDT,
			// including both missing, counts as a debit.
			var isCredit = (transaction.CdtDbtInd ?? entry.CdtDbtInd) == CreditDebitCode.CRDT;

			// The counterparty is the debtor of a credit and the creditor of a debit.
			var counterParty = isCredit
				? StatementExtensions.ExtractParty(config, transaction.RltdPties?.Dbtr, transaction.RltdPties?.DbtrAcct,
					transaction.RltdAgts?.DbtrAgt)
				: StatementExtensions.ExtractParty(config, transaction.RltdPties?.Cdtr, transaction.RltdPties?.CdtrAcct,
					transaction.RltdAgts?.CdtrAgt);

			// The reference falls back from the servicer's reference to the end-to-end id to the
			// entry's reference; the booking date always comes from the entry.
			return InterfaceProvider.Provide<IStatementFactory>().Create(
				transaction.Refs?.AcctSvcrRef ?? transaction.Refs?.EndToEndId ?? entry.AcctSvcrRef,
				isCredit,
				entry.BookgDt.Item,
				counterParty,
				transaction.ExtractAmount(config),
				transaction.RmtInf?.ExtractRemittanceInformation(config));
		}
	}
}
