/*
 * Adapts objects returned by the service proxy to the wrapper types used in replies. Each
 * constructor copies selected fields from one proxy object onto the inherited wrapper properties;
 * InvoiceWse adds nothing to its base.
 */
using Gardemex.Tools.Billing.Yellowbill.Connector.B2B;
using Gardemex.Tools.Billing.Yellowbill.Server.Proxy;

// ReSharper disable once CheckNamespace
namespace Gardemex.Tools.Billing.Yellowbill.Server.B2B
{
    public sealed class DownloadFileWse : DownloadFileWrapper
    {
        public DownloadFileWse(DownloadFile file)
        {
            Data = file.Data;
            FileName = file.Filename;
        }
    }

    public class InvoiceWse : InvoiceWrapper
    {
    }

    public class ProtocolReportWse : ProtocolReportWrapper
    {
        public ProtocolReportWse(ProtocolReport report)
        {
            CreationDate = report.CreateDate;
            FileType = report.FileType;
        }
    }

    public class ReportWse : ReportWrapper
    {
        public ReportWse(Report report)
        {
            Count = report.Count;
            DeliveryDate = report.DeliveryDate;
            FileType = report.FileType;
        }

        public ReportWse(InvoiceReportWithID report)
        {
            // Count is set to -1 rather than copied, and only this overload fills TransactionId
            // and BillerId, so code reading Count must allow for -1.
            Count = -1;
            DeliveryDate = report.DeliveryDate;
            FileType = report.FileType;
            TransactionId = report.TransactionID;
            BillerId = report.BillerID;
        }
    }
}
