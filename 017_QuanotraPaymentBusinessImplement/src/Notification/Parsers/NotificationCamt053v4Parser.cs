/*
 * Turns camt.053 statement documents into pairs of a Guid, taken from a transaction's message id,
 * and a payment id derived from that transaction's references. Parse flattens documents into
 * statements, statements into entries, entries into entry details and each detail's transactions
 * into pairs. Each level returns an empty list where its collection is null. Only
 * ParseEntryDetails produces pairs and writes log lines, while the outer methods just chain
 * SelectMany.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Notification.Parsers
{
  internal class NotificationCamt053v4Parser
  {
    public IEnumerable<Tuple<Guid, string>> Parse(IUserConfig config, IEnumerable<Document> documents, IEnumerable<IPaymentFileDefinition> definitions)
    {
      // ToList forces the lazy chain of iterators here, so the logging in ParseEntryDetails
      // happens during this call; a null documents sequence gives an empty list.
      return documents?.SelectMany(doc => this.ParseDocument(config, doc, definitions)).Where(id => id != null).ToList() ?? new List<Tuple<Guid, string>>();
    }

    private IEnumerable<Tuple<Guid, string>> ParseDocument(IUserConfig config, Document document, IEnumerable<IPaymentFileDefinition> definitions)
    {
      return document?.BkToCstmrStmt?.Stmt == null ? new List<Tuple<Guid, string>>() : document.BkToCstmrStmt?.Stmt?.SelectMany(statement => this.ParseNotification(config, statement, definitions));
    }

    private IEnumerable<Tuple<Guid, string>> ParseNotification(IUserConfig config, AccountStatement4 statement, IEnumerable<IPaymentFileDefinition> definitions)
    {
      return statement?.Ntry == null ? new List<Tuple<Guid, string>>() : statement.Ntry?.SelectMany(entry => this.ParseEntry(config, entry, definitions));
    }

    private IEnumerable<Tuple<Guid, string>> ParseEntry(IUserConfig config, ReportEntry4 entry, IEnumerable<IPaymentFileDefinition> definitions)
    {
      return entry?.NtryDtls == null ? new List<Tuple<Guid, string>>() : entry.NtryDtls.SelectMany(entryDetails => this.ParseEntryDetails(config, entryDetails, definitions));
    }

    private IEnumerable<Tuple<Guid, string>> ParseEntryDetails(IUserConfig config, EntryDetails3 entryDetails, IEnumerable<IPaymentFileDefinition> definitions)
    {
      if (entryDetails.TxDtls == null)
      {
        yield break;
      }

      foreach (var transaction in entryDetails.TxDtls)
      {
        if (transaction.Refs == null)
        {
          continue;
        }

        // Written for every transaction that has references, before checking whether a usable Guid
        // was found.
        InterfaceProvider.Provide<ILogger>().WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::Bvr - Creating notification for transaction with id {0}", transaction.Refs.EndToEndId));
        Guid? id = transaction.Refs?.MsgId.ExtractGuid();
        IEnumerable<string> paymentsIds = NotificationExtensions.ExtractPaymentsIds(definitions, transaction.Refs?.MsgId, transaction.Refs?.PmtInfId, transaction.Refs?.EndToEndId);

        // A missing or empty Guid drops the transaction; otherwise each extracted payment id is
        // paired with the same Guid, e.g. Guid G with ids "a" and "b" yields (G, "a") and (G,
        // "b").
        if (id != null && id.Value != Guid.Empty)
        {
          foreach (string paymentId in paymentsIds)
          {
            yield return new Tuple<Guid, string>(id.Value, paymentId);
          }
        }
      }
    }
  }
}
