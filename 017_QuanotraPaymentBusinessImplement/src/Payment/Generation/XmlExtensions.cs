/*
 * Builds pain.001 XML names and attributes in the schema's target namespace. GetXElement returns
 * null when there is no real content. The two attribute helpers produce the xmlns:xsi declaration
 * and the xsi:schemaLocation hint for the root element.
 */
using Quanotra.Payment.Business.Payment.Generation;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation
{
    internal static class XmlExtensions
    {
        private static readonly XNamespace xmlNamespace = XNamespace.Get("http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd");

        private static string xsiAttributeValue = "http://www.w3.org/2001/XMLSchema-instance";
        private static string schemaLocationAttributeValue = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd  pain.001.001.03.ch.02.xsd";

        public static XName GetXName(this string name)
        {
            return xmlNamespace + name;
        }

        /// <summary>
        /// Null content and an empty params array both pass this test, so no element is built. LINQ
        /// to XML ignores null children, so optional elements simply vanish from their parent.
        /// </summary>
        public static XElement GetXElement(string name, params object[] content)
        {
            if (content == null || content.All(e => e == null))
            {
                return null;
            }

            return new XElement(name.GetXName(), content);
        }

        public static XAttribute GetXsiAttribute()
        {
            return new XAttribute(XNamespace.Xmlns + "xsi", xsiAttributeValue);
        }

        public static XAttribute GetSchemaLocationAttribute()
        {
            return new XAttribute(XNamespace.Get(xsiAttributeValue) + "schemaLocation", schemaLocationAttributeValue);
        }
    }
}
