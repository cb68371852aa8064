namespace Gardemex.Tools.Billing.Yellowbill.Server.Proxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetInvoicesArchiveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetInvoicesArchiveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DownloadFile[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DownloadFile[])(this.results[0]));
            }
        }
    }
}

namespace Gardemex.Tools.Billing.Yellowbill.Server.Proxy
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetPDFArchiveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetPDFArchiveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DownloadFile[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DownloadFile[])(this.results[0]));
            }
        }
    }
}

namespace Gardemex.Tools.Billing.Yellowbill.Server.Proxy.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch:9443/B2BWebServices/UploadInvoice.asmx")]
        public string UploadServiceDestination
        {
            get
            {
                return ((string)(this["UploadServiceDestination"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch/B2BWebServices/UploadInvoice.asmx")]
        public string UploadServiceVia
        {
            get
            {
                return ((string)(this["UploadServiceVia"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch:9443/B2BWebServices/DownloadInvoice.asmx")]
        public string DownloadServiceDestination
        {
            get
            {
                return ((string)(this["DownloadServiceDestination"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch/B2BWebServices/DownloadInvoice.asmx")]
        public string DownloadServiceVia
        {
            get
            {
                return ((string)(this["DownloadServiceVia"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch:9443/B2BWebServices/BillerDownloadServices.asmx")]
        public string BillerDownloadServiceDestination
        {
            get
            {
                return ((string)(this["BillerDownloadServiceDestination"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch/B2BWebServices/BillerDownloadServices.asmx")]
        public string BillerDownloadServiceVia
        {
            get
            {
                return ((string)(this["BillerDownloadServiceVia"]));
            }
        }
        
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ebill.yellowworld.ch/B2BWebServices/DownloadInvoice.asmx")]
        public string YellowConnection_DownloadInvoiceProxy_DownloadInvoice
        {
            get
            {
                return ((string)(this["YellowConnection_DownloadInvoiceProxy_DownloadInvoice"]));
            }
        }
    }
}

namespace Gardemex.Tools.Billing.Yellowbill.Server.Proxy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Web.Services3;
    using Microsoft.Web.Services3.Addressing;
    using Microsoft.Web.Services3.Security.Tokens;
    using Gardemex.Tools.Billing.Yellowbill.Server.B2B;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UploadInvoiceSoap", Namespace="http://www.yellowworld.ch")]
    public partial class UploadInvoiceProxy : Microsoft.Web.Services3.WebServicesClientProtocol {
        public UploadInvoiceProxy() {
            this.Url = global::Gardemex.Tools.Billing.Yellowbill.Server.Proxy.Properties.Settings.Default.UploadServiceDestination;
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.yellowworld.ch/UploadFiles", RequestNamespace="http://www.yellowworld.ch", ResponseNamespace="http://www.yellowworld.ch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public NotProcessedInvoice[] UploadFiles([System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] Invoice[] invoices, string BillerID) {
            object[] results = this.Invoke("UploadFiles", new object[] {
                        invoices,
                        BillerID});
            return ((NotProcessedInvoice[])(results[0]));
        }

        public System.IAsyncResult BeginUploadFiles(Invoice[] invoices, string BillerID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadFiles", new object[] {
                        invoices,
                        BillerID}, callback, asyncState);
        }

        public NotProcessedInvoice[] EndUploadFiles(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((NotProcessedInvoice[])(results[0]));
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.yellowworld.ch")]
    public partial class Invoice {
        
        public string FileType;
        
        public string TransactionID;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Data;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.yellowworld.ch")]
    public partial class NotProcessedInvoice {
        
        public string FileType;
        
        public string TransactionID;
    }

    public class WebClientProxy {

        private static void ConfigureProxy(WebServicesClientProtocol proxy, string username, string password, string destination, string via) {
            UsernameToken token = new UsernameToken(username, password, PasswordOption.SendPlainText);
            EndpointReference endpoint = new EndpointReference(new Uri(destination));
            endpoint.Via = new Microsoft.Web.Services3.Referral.Via(new Uri(via));
            proxy.Destination = endpoint;
            proxy.RequestSoapContext.Security.Tokens.Add(token);
            proxy.RequestSoapContext.Security.Timestamp.TtlInSeconds = 60;
        }

        private static DownloadInvoice CreateDownloadProxy(string username, string password) {
            DownloadInvoice proxy = new DownloadInvoice();
            ConfigureProxy(proxy, username, password,
                Properties.Settings.Default.DownloadServiceDestination,
                Properties.Settings.Default.DownloadServiceVia);
            return proxy;
        }

        private static BillerDownloadProxy CreateBillerDownloadProxy(string username, string password) {
            BillerDownloadProxy proxy = new BillerDownloadProxy();
            ConfigureProxy(proxy, username, password,
                Properties.Settings.Default.BillerDownloadServiceDestination,
                Properties.Settings.Default.BillerDownloadServiceVia);
            return proxy;
        }

        private static DownloadFileWse[] ToDownloadFiles(DownloadFile[] files) {
            DownloadFileWse[] result = new DownloadFileWse[files.Length];
            for (int i = 0; i < files.Length; i++) {
                result[i] = new DownloadFileWse(files[i]);
            }
            return result;
        }

        private static ReportWse[] ToReports(Report[] reports) {
            ReportWse[] result = new ReportWse[reports.Length];
            for (int i = 0; i < reports.Length; i++) {
                result[i] = new ReportWse(reports[i]);
            }
            return result;
        }

        private static ProtocolReportWse[] ToProtocolReports(ProtocolReport[] reports) {
            ProtocolReportWse[] result = new ProtocolReportWse[reports.Length];
            for (int i = 0; i < reports.Length; i++) {
                result[i] = new ProtocolReportWse(reports[i]);
            }
            return result;
        }

        public static string[] UploadInvoice(string username, string password, string billerId, IList<Invoice> invoiceList) {
            UploadInvoiceProxy proxy = new UploadInvoiceProxy();
            ConfigureProxy(proxy, username, password,
                Properties.Settings.Default.UploadServiceDestination,
                Properties.Settings.Default.UploadServiceVia);
            Invoice[] invoices = new Invoice[invoiceList.Count];
            invoiceList.CopyTo(invoices, 0);
            NotProcessedInvoice[] notProcessed = proxy.UploadFiles(invoices, billerId);
            string[] names = new string[notProcessed == null ? 0 : notProcessed.Length];
            for (int i = 0; i < names.Length; i++) {
                names[i] = string.Format("{0}_{1}.{2}", billerId, notProcessed[i].TransactionID, notProcessed[i].FileType);
            }
            return names;
        }

        public static ReportWse[] GetInvoiceListOfIds(string username, string password, string eBillAccountId, bool archiveData) {
            DownloadInvoice proxy = CreateDownloadProxy(username, password);
            InvoiceReportWithID[] reports = proxy.GetInvoiceListWithIDs(eBillAccountId, archiveData);
            return reports.Select(report => new ReportWse(report)).ToArray();
        }

        public static ReportWse[] GetOpenList(string username, string password, string eBillAccountId, bool archiveData) {
            DownloadInvoice proxy = CreateDownloadProxy(username, password);
            Report[] reports = archiveData ? proxy.GetArchiveList(eBillAccountId) : proxy.GetOpenList(eBillAccountId);
            return ToReports(reports);
        }

        public static ReportWse[] GetInvoiceList(string username, string password, string billerId, bool archiveData) {
            BillerDownloadProxy proxy = CreateBillerDownloadProxy(username, password);
            return ToReports(proxy.GetInvoiceList(billerId, archiveData));
        }

        public static ProtocolReportWse[] GetProcessProtocolList(string username, string password, string billerId, bool archiveData) {
            BillerDownloadProxy proxy = CreateBillerDownloadProxy(username, password);
            return ToProtocolReports(proxy.GetProcessProtocolList(billerId, archiveData));
        }

        public static ProtocolReportWse[] GetRegistrationList(string username, string password, string billerId, bool archiveData) {
            BillerDownloadProxy proxy = CreateBillerDownloadProxy(username, password);
            return ToProtocolReports(proxy.GetRegistrationList(billerId, archiveData));
        }

        public static DownloadFileWse GetPayerInvoiceById(string username, string password, string eBillAccountId, string billerId, string transactionId, string filetype) {
            DownloadInvoice proxy = CreateDownloadProxy(username, password);
            return new DownloadFileWse(proxy.GetInvoiceByID(eBillAccountId, billerId, transactionId, filetype));
        }

        public static DownloadFileWse[] GetPayerInvoices(string username, string password, string eBillAccountId, DateTime deliveryDate, bool archiveData) {
            DownloadInvoice proxy = CreateDownloadProxy(username, password);
            DownloadFile[] files = archiveData ? proxy.GetInvoicesArchive(eBillAccountId, deliveryDate) : proxy.GetInvoices(eBillAccountId, deliveryDate);
            return ToDownloadFiles(files);
        }

        public static DownloadFileWse[] GetPayerPDFs(string username, string password, string eBillAccountId, DateTime deliveryDate, bool archiveData) {
            DownloadInvoice proxy = CreateDownloadProxy(username, password);
            DownloadFile[] files = archiveData ? proxy.GetPDFArchive(eBillAccountId, deliveryDate) : proxy.GetPDF(eBillAccountId, deliveryDate);
            DownloadFileWse[] result = new DownloadFileWse[files.Length];
            for (int i = 0; i < files.Length; i++) {
                if (files[i].Filename != null && files[i].Data != null) {
                    result[i] = new DownloadFileWse(files[i]);
                } else {
                    result[i] = null;
                }
            }
            return result;
        }

        public static DownloadFileWse[] GetInvoice(string username, string password, string billerId, DateTime deliveryDate, bool archiveData) {
            BillerDownloadProxy proxy = CreateBillerDownloadProxy(username, password);
            return ToDownloadFiles(proxy.GetInvoice(billerId, deliveryDate, archiveData));
        }

        public static DownloadFileWse[] GetProcessProtocol(string username, string password, string billerId, DateTime creationDate, bool archiveData) {
            BillerDownloadProxy proxy = CreateBillerDownloadProxy(username, password);
            return ToDownloadFiles(proxy.GetProcessProtocol(billerId, creationDate, archiveData));
        }

        public static DownloadFileWse[] GetRegistration(string username, string password, string billerId, DateTime creationDate, bool archiveData) {
            BillerDownloadProxy proxy = CreateBillerDownloadProxy(username, password);
            return ToDownloadFiles(proxy.GetRegistration(billerId, creationDate, archiveData));
        }
    }
}
