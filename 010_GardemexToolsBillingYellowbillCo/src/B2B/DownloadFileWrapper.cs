namespace Gardemex.Tools.Billing.Yellowbill.Connector.B2B
{
    /// <summary>Download file wrapper</summary>
    public class DownloadFileWrapper
    {
        /// <summary>Data of the file</summary>
        public byte[] Data;
        /// <summary>Name of the file</summary>
        public string FileName;
    }
}
