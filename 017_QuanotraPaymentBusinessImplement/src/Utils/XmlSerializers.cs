using System;
using System.Xml.Serialization;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// One serializer per ISO 20022 message version, each created on first use and kept. The
    /// message namespace is the serializers' default namespace, so a file of another version is
    /// not deserializable with it.
    /// </summary>
    internal sealed class XmlSerializers
    {
        public static XmlSerializers Instance { get; } = new XmlSerializers();

        private readonly Lazy<XmlSerializer> camt053v4 = Create<Resources.Camt053.V4.Document>("urn:iso:std:iso:20022:tech:xsd:camt.053.001.04");
        private readonly Lazy<XmlSerializer> camt054v4 = Create<Resources.Camt054.V4.Document>("urn:iso:std:iso:20022:tech:xsd:camt.054.001.04");
        private readonly Lazy<XmlSerializer> camt054v2 = Create<Resources.Camt054.V2.Document>("urn:iso:std:iso:20022:tech:xsd:camt.054.001.02");
        private readonly Lazy<XmlSerializer> pain002v3 = Create<Resources.Pain002.V3.Document>("urn:iso:std:iso:20022:tech:xsd:pain.002.001.03");

        public XmlSerializer Camt053v4 => camt053v4.Value;

        public XmlSerializer Camt054v4 => camt054v4.Value;

        public XmlSerializer Camt054v2 => camt054v2.Value;

        public XmlSerializer Pain002v3 => pain002v3.Value;

        private static Lazy<XmlSerializer> Create<T>(string messageNamespace)
        {
            return new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(T), messageNamespace));
        }
    }
}
