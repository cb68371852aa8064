/*
 * XML-serialized protocol report entry whose public fields map to elements in the service
 * namespace.
 */
using System;
using System.Xml.Serialization;

namespace Gardemex.Tools.Billing.Yellowbill.Server.Proxy
{
    [XmlType(Namespace = "http://www.yellowworld.ch")]
    public class ProtocolReport
    {
        public DateTime CreateDate;

        public string FileType;
    }
}
