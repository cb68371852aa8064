/*
 * Turns camt.054 debit and credit notification documents into pairs of a Guid, read from a
 * transaction's message id, and a payment id derived from the message, payment information and
 * end-to-end references. Parse walks documents, then notifications, entries, entry details and
 * finally transactions through chained SelectMany calls, with a null collection at any level
 * giving an empty list. Pairs and log lines come only from ParseEntryDetails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Notification.Parsers
{
  internal class NotificationCamt054v4Parser
  {
    public IEnumerable<Tuple<Guid, string>> Parse(IUserConfig config, IEnumerable<Document> documents, IEnumerable<IPaymentFileDefinition> definitions)
    {
      // The lazy iterators run when ToList is called, so logging takes place inside Parse; a null
      // documents sequence yields an empty list.
      return documents?.SelectMany(doc => this.ParseDocument(config, doc, definitions)).Where(id => id != null).ToList() ?? new List<Tuple<Guid, string>>();
    }

    private IEnumerable<Tuple<Guid, string>> ParseDocument(IUserConfig config, Document document, IEnumerable<IPaymentFileDefinition> definitions)
    {
      return document?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null ? new List<Tuple<Guid, string>>() : document.BkToCstmrDbtCdtNtfctn?.Ntfctn?.SelectMany(ntfc => this.ParseNotification(config, ntfc, definitions));
    }

    private IEnumerable<Tuple<Guid, string>> ParseNotification(IUserConfig config, AccountNotification7 notification, IEnumerable<IPaymentFileDefinition> definitions)
    {
      return notification?.Ntry == null ? new List<Tuple<Guid, string>>() : notification.Ntry?.SelectMany(entry => this.ParseEntry(config, entry, definitions));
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

        // Logged for each transaction that has references, including those later skipped for
        // lacking a Guid.
        InterfaceProvider.Provide<ILogger>().WriteLine(config, string.Format(CultureInfo.InvariantCulture, "Business::Bvr - Creating notification for transaction with id {0}", transaction.Refs.EndToEndId));
        Guid? id = transaction.Refs?.MsgId.ExtractGuid();
        IEnumerable<string> paymentsIds = NotificationExtensions.ExtractPaymentsIds(definitions, transaction.Refs?.MsgId, transaction.Refs?.PmtInfId, transaction.Refs?.EndToEndId);

        // A null or empty Guid skips the transaction; otherwise every payment id found is paired
        // with that one Guid, e.g. Guid G with ids "x" and "y" yields (G, "x") and (G, "y").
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
