/*
 * SOAP client on WSE's WebServicesClientProtocol: each method passes its arguments to Invoke under
 * the operation name and casts the first result part. All operations use Wrapped style in one
 * namespace, so arguments travel as child elements of an element named after the operation. The
 * list operations return summaries or IDs per account, and GetInvoiceByID fetches one file. The
 * date operations return files or PDFs, each with an Archive variant.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Gardemex.Tools.Billing.Yellowbill.Server.Proxy.Properties;
using Microsoft.Web.Services3;

namespace Gardemex.Tools.Billing.Yellowbill.Server.Proxy
{
    /// <summary>
    /// WSE client for the service's payer download operations (by e-bill account).
    /// </summary>
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "DownloadInvoiceSoap", Namespace = "http://www.yellowworld.ch")]
    public partial class DownloadInvoice : WebServicesClientProtocol
    {
        /// <summary>
        /// The endpoint is read from the application settings once per instance; a later change of
        /// the setting does not affect an existing client.
        /// </summary>
        public DownloadInvoice()
        {
            Url = Settings.Default.DownloadServiceDestination;
        }

        /// <summary>
        /// With Wrapped style the request is a GetInvoiceListWithIDs element holding eBillAccountID
        /// and ArchiveData children. IsNullable = false declares the items of the returned array
        /// without xsi:nil.
        /// </summary>
        [SoapDocumentMethod("http://www.yellowworld.ch/GetInvoiceListWithIDs", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public InvoiceReportWithID[] GetInvoiceListWithIDs(string eBillAccountID, bool ArchiveData)
        {
            // The argument order must match the method's parameter order, since Invoke maps the
            // array onto them by position. results[0] is the unwrapped result array, null when the
            // response has no result element.
            var results = Invoke("GetInvoiceListWithIDs", new object[] {
                eBillAccountID,
                ArchiveData});
            return ((InvoiceReportWithID[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetOpenList", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public Report[] GetOpenList(string eBillAccountID)
        {
            var results = Invoke("GetOpenList", new object[] {
                eBillAccountID});
            return ((Report[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetArchiveList", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public Report[] GetArchiveList(string eBillAccountID)
        {
            var results = Invoke("GetArchiveList", new object[] {
                eBillAccountID});
            return ((Report[]) results[0]);
        }

        /// <summary>
        /// The only operation returning a single DownloadFile rather than an array; FileType is
        /// sent as plain text with no local check.
        /// </summary>
        [SoapDocumentMethod("http://www.yellowworld.ch/GetInvoiceByID", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        public DownloadFile GetInvoiceByID(string eBillAccountID, string BillerID, string TransactionID, string FileType)
        {
            var results = Invoke("GetInvoiceByID", new object[] {
                eBillAccountID,
                BillerID,
                TransactionID,
                FileType});
            return ((DownloadFile) results[0]);
        }

        /// <summary>
        /// The DateTime goes out in xs:dateTime form following its Kind: a Local value carries its
        /// offset, a Utc value ends in Z, and an Unspecified value has neither.
        /// </summary>
        [SoapDocumentMethod("http://www.yellowworld.ch/GetInvoices", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public DownloadFile[] GetInvoices(string eBillAccountID, DateTime DeliveryDate)
        {
            var results = Invoke("GetInvoices", new object[] {
                eBillAccountID,
                DeliveryDate});
            return ((DownloadFile[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetInvoicesArchive", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public DownloadFile[] GetInvoicesArchive(string eBillAccountID, DateTime DeliveryDate)
        {
            var results = Invoke("GetInvoicesArchive", new object[] {
                eBillAccountID,
                DeliveryDate});
            return ((DownloadFile[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetPDF", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public DownloadFile[] GetPDF(string eBillAccountID, DateTime DeliveryDate)
        {
            var results = Invoke("GetPDF", new object[] {
                eBillAccountID,
                DeliveryDate});
            return ((DownloadFile[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetPDFArchive", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public DownloadFile[] GetPDFArchive(string eBillAccountID, DateTime DeliveryDate)
        {
            var results = Invoke("GetPDFArchive", new object[] {
                eBillAccountID,
                DeliveryDate});
            return ((DownloadFile[]) results[0]);
        }
    }

    [XmlType(Namespace = "http://www.yellowworld.ch")]
    public partial class DownloadFile
    {
        /// <summary>
        /// The base64 text of the response is decoded into raw bytes here; Filename names the file
        /// they belong to.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Data;

        public string Filename;
    }

    [XmlType(Namespace = "http://www.yellowworld.ch")]
    public partial class Report
    {
        /// <summary>
        /// Public fields, not properties, serialized as elements in declaration order.
        /// </summary>
        public DateTime DeliveryDate;

        public string FileType;

        public int Count;
    }

    [XmlType(Namespace = "http://www.yellowworld.ch")]
    public partial class InvoiceReportWithID
    {
        /// <summary>
        /// These two values match the BillerID and TransactionID parameters of GetInvoiceByID.
        /// </summary>
        public string BillerID;

        public string TransactionID;

        public DateTime DeliveryDate;

        public string FileType;
    }
}
