using System;

namespace Gardemex.Tools.Billing.Yellowbill.Connector.B2B
{
    /// <summary>Report wrapper</summary>
    public class ReportWrapper
    {
        /// <summary>Total count of the entries</summary>
        public int Count;
        /// <summary>Delivery date</summary>
        public DateTime DeliveryDate;
        /// <summary>Type of the file (XML/PDF)</summary>
        public string FileType;
        /// <summary>Transaction id</summary>
        public string TransactionId;
        /// <summary>Biller id</summary>
        public string BillerId;
    }
}
