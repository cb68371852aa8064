/*
 * Turns one incoming NetworkMsg request into a reply. It picks a WebClientProxy call from the
 * command name, passes along the credentials and the request fields that call needs, and stores
 * the result in the reply field that fits the result kind. Success and failure are reported
 * through Status and ErrorMsg instead of by throwing, so the caller always gets a reply. Invoices
 * to upload are first converted from wrapper objects into proxy Invoice objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Gardemex.Tools.Billing.Yellowbill.Connector;
using Gardemex.Tools.Billing.Yellowbill.Connector.B2B;
using Gardemex.Tools.Billing.Yellowbill.Server.B2B;
using Gardemex.Tools.Billing.Yellowbill.Server.Proxy;

namespace Gardemex.Tools.Billing.Yellowbill.Server
{
    public class CmdDispatcher
    {
        public NetworkMsg Dispatch(NetworkMsg query)
        {
            // Username and biller are traced for every request, but the password is left out of
            // the trace.
            Trace.WriteLine(
                $"Dispatch: {query.Command}, {query.BillerId}, {query.Username}");

            NetworkMsg reply;
            try
            {
                // The reply echoes the request's command name; the error path below builds a fresh
                // message without it.
                reply = new NetworkMsg {Command = query.Command};
                switch (query.Command)
                {
                    case "UploadInvoice":
                        reply.Results = WebClientProxy.UploadInvoice(query.Username, query.Password, query.BillerId,
                            GetProxyInvoiceList(query.Invoices));
                        break;
                    case "GetInvoiceListOfIds":
                        reply.Reports = WebClientProxy.GetInvoiceListOfIds(query.Username, query.Password,
                            query.EBillAccountId, query.ArchiveData);
                        break;
                    case "GetOpenList":
                        reply.Reports = WebClientProxy.GetOpenList(query.Username, query.Password, query.EBillAccountId,
                            query.ArchiveData);
                        break;
                    case "GetInvoiceList":
                        reply.Reports = WebClientProxy.GetInvoiceList(query.Username, query.Password, query.BillerId,
                            query.ArchiveData);
                        break;
                    case "GetProcessProtocolList":
                        reply.ProtocolReports = WebClientProxy.GetProcessProtocolList(query.Username, query.Password,
                            query.BillerId, query.ArchiveData);
                        break;
                    case "GetRegistrationList":
                        reply.ProtocolReports = WebClientProxy.GetRegistrationList(query.Username, query.Password,
                            query.BillerId, query.ArchiveData);
                        break;
                    case "GetPayerInvoiceById":
                        // This command yields a single file, which is stored in a one-element
                        // array so DownloadFiles has the same shape as for the other download
                        // commands.
                        reply.DownloadFiles = new DownloadFileWse[1];
                        reply.DownloadFiles[0] = WebClientProxy.GetPayerInvoiceById(query.Username, query.Password,
                            query.EBillAccountId, query.BillerId, query.TransactionId, query.FileType);
                        break;
                    case "GetPayerInvoices":
                        reply.DownloadFiles = WebClientProxy.GetPayerInvoices(query.Username, query.Password,
                            query.EBillAccountId, query.DeliveryDate, query.ArchiveData);
                        break;
                    case "GetPayerPDFs":
                        reply.DownloadFiles = WebClientProxy.GetPayerPDFs(query.Username, query.Password,
                            query.EBillAccountId, query.DeliveryDate, query.ArchiveData);
                        break;
                    case "GetInvoice":
                        reply.DownloadFiles = WebClientProxy.GetInvoice(query.Username, query.Password, query.BillerId,
                            query.DeliveryDate, query.ArchiveData);
                        break;
                    case "GetProcessProtocol":
                        reply.DownloadFiles = WebClientProxy.GetProcessProtocol(query.Username, query.Password,
                            query.BillerId, query.CreationDate, query.ArchiveData);
                        break;
                    case "GetRegistration":
                        reply.DownloadFiles = WebClientProxy.GetRegistration(query.Username, query.Password,
                            query.BillerId, query.CreationDate, query.ArchiveData);
                        break;
                }
                // A command that matches no case reaches this point with no result field set and
                // is still reported as Ok.
                reply.Status = "Ok";
                reply.ErrorMsg = "No error";
            }
            catch (Exception e)
            {
                // Any exception from the proxy calls or from converting the invoice list replaces
                // the partial reply with a new message that carries only NotOk and the exception
                // text; Command is not carried over.
                reply = new NetworkMsg();
                reply.Status = "NotOk";
                reply.ErrorMsg = e.Message;
            }
            return reply;
        }

        /// <summary>
        /// Projects each wrapper onto a new proxy Invoice with the same Data, FileType and
        /// TransactionID, keeping input order. An empty array gives an empty list, while a null
        /// array makes the LINQ query throw ArgumentNullException, which Dispatch reports as NotOk.
        /// </summary>
        private List<Invoice> GetProxyInvoiceList(InvoiceWrapper[] invoices)
        {
            return
                (from i in invoices
                    select new Invoice {Data = i.Data, FileType = i.FileType, TransactionID = i.TransactionID}).ToList();
        }
    }
}
