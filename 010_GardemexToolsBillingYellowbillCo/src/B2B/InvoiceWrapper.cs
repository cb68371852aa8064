namespace Gardemex.Tools.Billing.Yellowbill.Connector.B2B
{
    /// <summary>Defines the source type of the invoice wrapper</summary>
    public enum InvoiceSourceWrapper
    {
        /// <summary>Native Yellowbill XML format</summary>
        NativeXml,
        /// <summary>Gardemex' XML format </summary>
        GardemexXml
    }


    /// <summary>Invoice wrapper</summary>
    public class InvoiceWrapper
    {
        /// <summary>File type</summary>
        public string FileType;
        /// <summary>Gardemex' transaction ID</summary>
        public string TransactionID;

        /// <summary>XML invoice data</summary>
        public byte[] Data;
    }
}
