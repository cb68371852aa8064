using System;

namespace Gardemex.Tools.Billing.Yellowbill.Connector.B2B
{
    /// <summary>Process protocol wrapper</summary>
    public class ProtocolReportWrapper
    {
        /// <summary>Creation date</summary>
        public DateTime CreationDate;
        /// <summary>File type of the process protocol</summary>
        public string FileType;
    }
}
