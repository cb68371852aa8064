using System;

namespace Gardemex.Tools.Billing.Yellowbill.Connector
{
    /// <summary>Network message used for sending and receiving data to and from the Connector</summary>
    public class NetworkMsg
    {
        /// <summary>Command that need to be executed</summary>
        public string Command;
        /// <summary>Status of the last command</summary>
        public string Status;
        /// <summary>Last error message gathered from the Connector</summary>
        public string ErrorMsg;

        /// <summary>Yellowbill username</summary>
        public string Username;
        /// <summary>Yellowbill password</summary>
        public string Password;
        /// <summary>Yellowbill biller ID</summary>
        public string BillerId;

        /// <summary>Invoice array</summary>
        public B2B.InvoiceWrapper[] Invoices;

        /// <summary>Yellowbill e-BILL account ID</summary>
        public string EBillAccountId;
        /// <summary>Flag to archive</summary>
        public bool ArchiveData;
        /// <summary>Transaction id of the delivered invoice</summary>
        public string TransactionId;
        /// <summary>File type (XML or PDF) of the delivered invoice</summary>
        public string FileType;
        /// <summary>Delivery date of the delivered invoice</summary>
        public DateTime DeliveryDate;
        /// <summary>creation date of the invoice</summary>
        public DateTime CreationDate;
        /// <summary>Result of the last requests</summary>
        public string[] Results;

        /// <summary>Report wrapper array</summary>
        public B2B.ReportWrapper[] Reports;
        /// <summary>Protocol report wrapper array</summary>
        public B2B.ProtocolReportWrapper[] ProtocolReports;
        /// <summary>
        /// Downloaded files come back here, each one holding its raw bytes and its file name.
        /// </summary>
        public B2B.DownloadFileWrapper[] DownloadFiles;


        /// <summary>
        /// Strings start empty and ArchiveData starts false, so an unset field is sent as "" rather
        /// than null.
        /// </summary>
        public NetworkMsg()
        {
            Command = "";
            Username = "";
            Password = "";
            BillerId = "";
            ErrorMsg = "";
            // Arrays start empty rather than null, so callers can iterate Invoices, Results and
            // the wrapper arrays without null checks on a fresh message.
            Invoices = new B2B.InvoiceWrapper[0];
            EBillAccountId = "";
            ArchiveData = false;
            TransactionId = "";
            FileType = "";
            // DeliveryDate and CreationDate start at DateTime.MinValue, which marks them as unset
            // until the caller assigns a real date.
            DeliveryDate = new DateTime();
            CreationDate = new DateTime();
            Results = new string[0];
            Reports = new B2B.ReportWrapper[0];
            ProtocolReports = new B2B.ProtocolReportWrapper[0];
            DownloadFiles = new B2B.DownloadFileWrapper[0];
        }


        #region Command constants

        /// <summary>PING</summary>
        public const String CmdPing = "Ping";
        /// <summary>UploadInvoice</summary>
        public const String CmdUploadInvoice = "UploadInvoice";
        /// <summary>GetInvoiceListOfIds</summary>
        public const String CmdGetInvoiceListOfIds = "GetInvoiceListOfIds";
        /// <summary>GetOpenList</summary>
        public const String CmdGetOpenList = "GetOpenList";
        /// <summary>GetInvoiceList</summary>
        public const String CmdGetInvoiceList = "GetInvoiceList";
        /// <summary>GetProcessProtocolList</summary>
        public const String CmdGetProcessProtocolList = "GetProcessProtocolList";
        /// <summary>GetRegistrationList</summary>
        public const String CmdGetRegistrationList = "GetRegistrationList";
        
        /// <summary>GetPayerInvoiceById</summary>
        public const String CmdGetPayerInvoiceById = "GetPayerInvoiceById";
        /// <summary>GetPayerInvoices</summary>
        public const String CmdGetPayerInvoices = "GetPayerInvoices";
        /// <summary>GetPayerPDFs</summary>
        public const String CmdGetPayerPDFs = "GetPayerPDFs";
        /// <summary>GetInvoice</summary>
        public const String CmdGetInvoice = "GetInvoice";
        /// <summary>GetProcessProtocol</summary>
        public const String CmdGetProcessProtocol = "GetProcessProtocol";
        /// <summary>GetRegistration</summary>
        public const String CmdGetRegistration = "GetRegistration";
        #endregion

        #region Status constants

        /// <summary>Last operation succeeded</summary>
        public const String StatusOk = "Ok";
        /// <summary>Last operation failed</summary>
        public const String StatusNotOk = "NotOk";
        #endregion
    }


    /// <summary>Yellowbill client to communicate with the connector</summary>
    public class YellowbillClient : Shared.Network.ServiceWebClient
    {
        /// <summary>Push data to the Connector</summary>
        /// <param name="msg">Message to be sent to Yellowbill</param>
        /// <returns>Response from Yellowbill</returns>
        public NetworkMsg Upload(NetworkMsg msg)
        {
            // The response is assigned only on the success path; on any failure the method throws,
            // so it never returns null from a caught error.
            NetworkMsg response;
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer serializer =
                    new System.Web.Script.Serialization.JavaScriptSerializer();

                // The whole message, username and password included, is serialized into the
                // request body for every command.
                Byte[] packet = System.Text.Encoding.UTF8.GetBytes(serializer.Serialize(msg));
                // The relay address comes from the appSettings key "YellowbillRelayUrl" of the
                // running program's .config; without it the named relay is used.
                String url = System.Configuration.ConfigurationManager.AppSettings["YellowbillRelayUrl"]
                    ?? "https://billing-relay.example/yellowbillserver/";
                // This must match the bytes above, since the packet is encoded as UTF-8.
                const String encoding = "utf-8";

                String json = Send(url, packet, encoding);
                // If the server drops a field from its JSON, that field keeps the value set in the
                // constructor, so arrays come back empty rather than null.
                response = serializer.Deserialize<NetworkMsg>(json);
            }
            catch (System.Exception e)
            {
                // Every failure in serializing, sending or deserializing becomes a
                // NetworkException carrying the inner message, so callers catch one type and the
                // original exception type and stack trace are not kept.
                throw new Shared.Exception.NetworkException(e.Message, Shared.Messages.UserMessages.NetworkMsg.Get(null));
            }
            return response;
        }
    }
}
