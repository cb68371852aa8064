/*
 * SOAP client for the biller download web service, built on WebServicesClientProtocol, with its
 * endpoint URL read from application settings at construction. Each operation appears three times:
 * a blocking method that calls Invoke, and a Begin/End pair for the asynchronous pattern that uses
 * the same operation name and argument list. All operations use document/literal wrapped messages
 * in one XML namespace. Each result is an array of Report, DownloadFile or ProtocolReport taken
 * from the first slot of the response.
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
    /// DebuggerStepThrough makes the debugger step over these members; WebServiceBinding names the
    /// SOAP binding and namespace that the operations below belong to.
    /// </summary>
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "BillerDownloadServicesSoap", Namespace = "http://www.yellowworld.ch")]
    public class BillerDownloadProxy : WebServicesClientProtocol
    {
        /// <summary>
        /// Each new instance starts with the address from the DownloadServiceDestination setting;
        /// the Url property can still be reassigned afterwards.
        /// </summary>
        public BillerDownloadProxy()
        {
            // Veillez à définir dans les paramètres de votre projet le
            // site sur lequel se trouve votre Service Web.
            Url = Settings.Default.DownloadServiceDestination;
        }

        /// <summary>
        /// The SOAP action, request and response namespaces and wrapped literal style must agree
        /// with the service description, or requests are rejected or responses do not deserialize
        /// as expected. XmlArrayItem(IsNullable = false) maps the returned array's items as
        /// non-nullable elements.
        /// </summary>
        [SoapDocumentMethod("http://www.yellowworld.ch/GetInvoiceList", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public Report[] GetInvoiceList(string BillerID, bool ArchiveData)
        {
            // Invoke finds this method's metadata by the operation name string and matches the
            // object array to the parameters by position. The name and the argument order must
            // therefore stay in step with the signature. Element 0 of the result holds the return
            // value.
            var results = Invoke("GetInvoiceList", new object[] {
                BillerID,
                ArchiveData});
            return ((Report[]) results[0]);
        }

        public IAsyncResult BeginGetInvoiceList(string BillerID, bool ArchiveData, AsyncCallback callback,
            object asyncState)
        {
            // BeginInvoke starts the same request without blocking and passes callback and
            // asyncState through. The matching End method must then be called with the returned
            // IAsyncResult to obtain the result.
            return BeginInvoke("GetInvoiceList", new object[] {
                BillerID,
                ArchiveData}, callback, asyncState);
        }

        public Report[] EndGetInvoiceList(IAsyncResult asyncResult)
        {
            // EndInvoke waits for the call if it is still running and rethrows any fault from it
            // before the cast.
            var results = EndInvoke(asyncResult);
            return ((Report[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetInvoice", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public DownloadFile[] GetInvoice(string BillerID, DateTime DeliveryDate, bool ArchiveData)
        {
            // DeliveryDate is serialized as a dateTime element between the biller id and the
            // archive flag, following the parameter order.
            var results = Invoke("GetInvoice", new object[] {
                BillerID,
                DeliveryDate,
                ArchiveData});
            return ((DownloadFile[]) results[0]);
        }

        public IAsyncResult BeginGetInvoice(string BillerID, DateTime DeliveryDate, bool ArchiveData, AsyncCallback callback,
            object asyncState)
        {
            return BeginInvoke("GetInvoice", new object[] {
                BillerID,
                DeliveryDate,
                ArchiveData}, callback, asyncState);
        }

        public DownloadFile[] EndGetInvoice(IAsyncResult asyncResult)
        {
            var results = EndInvoke(asyncResult);
            return ((DownloadFile[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetProcessProtocolList", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public ProtocolReport[] GetProcessProtocolList(string BillerID, bool ArchiveData)
        {
            var results = Invoke("GetProcessProtocolList", new object[] {
                BillerID,
                ArchiveData});
            return ((ProtocolReport[]) results[0]);
        }

        public IAsyncResult BeginGetProcessProtocolList(string BillerID, bool ArchiveData, AsyncCallback callback,
            object asyncState)
        {
            return BeginInvoke("GetProcessProtocolList", new object[] {
                BillerID,
                ArchiveData}, callback, asyncState);
        }

        public ProtocolReport[] EndGetProcessProtocolList(IAsyncResult asyncResult)
        {
            var results = EndInvoke(asyncResult);
            return ((ProtocolReport[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetProcessProtocol", RequestNamespace = "http://www.yellowworld.ch",
            ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable = false)]
        public DownloadFile[] GetProcessProtocol(string BillerID, DateTime CreateDate, bool ArchiveData)
        {
            // Unlike the list call above, this operation also takes a creation date, sent between
            // the biller id and the archive flag.
            var results = Invoke("GetProcessProtocol", new object[] {
                BillerID,
                CreateDate,
                ArchiveData});
            return ((DownloadFile[]) results[0]);
        }

        public IAsyncResult BeginGetProcessProtocol(string BillerID, DateTime CreateDate, bool ArchiveData, AsyncCallback callback,
            object asyncState)
        {
            return BeginInvoke("GetProcessProtocol", new object[] {
                BillerID,
                CreateDate,
                ArchiveData}, callback, asyncState);
        }

        public DownloadFile[] EndGetProcessProtocol(IAsyncResult asyncResult)
        {
            var results = EndInvoke(asyncResult);
            return ((DownloadFile[]) results[0]);
        }

        [SoapDocumentMethod("http://www.yellowworld.ch/GetRegistrationList", RequestNamespace = "http://www.yellowworld.ch",
        ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable=false)]
        public ProtocolReport[] GetRegistrationList(string BillerID, bool ArchiveData) {
            // As with the other list calls, the cast expects the response's first element to be a
            // ProtocolReport array or null.
            object[] results = this.Invoke("GetRegistrationList", new object[] {
                    BillerID,
                    ArchiveData});
            return ((ProtocolReport[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetRegistrationList(string BillerID, bool ArchiveData, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRegistrationList", new object[] {
                        BillerID,
                        ArchiveData}, callback, asyncState);
        }
        
        public ProtocolReport[] EndGetRegistrationList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ProtocolReport[])(results[0]));
        }
        
        [SoapDocumentMethod("http://www.yellowworld.ch/GetRegistration", RequestNamespace = "http://www.yellowworld.ch",
        ResponseNamespace = "http://www.yellowworld.ch", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArrayItem(IsNullable=false)]
        public DownloadFile[] GetRegistration(string BillerID, System.DateTime CreateDate, bool ArchiveData) {
            // Registration files are fetched the same way as process protocols, by biller id and
            // creation date, and come back as DownloadFile items.
            object[] results = this.Invoke("GetRegistration", new object[] {
                        BillerID,
                        CreateDate,
                        ArchiveData});
            return ((DownloadFile[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetRegistration(string BillerID, System.DateTime CreateDate, bool ArchiveData, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRegistration", new object[] {
                        BillerID,
                        CreateDate,
                        ArchiveData}, callback, asyncState);
        }
        
        /// <summary>
        /// Pair this with the IAsyncResult from BeginGetRegistration; the result is cast to
        /// DownloadFile[].
        /// </summary>
        public DownloadFile[] EndGetRegistration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DownloadFile[])(results[0]));
        }
    }
}
