/*
 * Creates elements and schema attributes in the one pain.008 namespace used by the generators;
 * GetXElement is the shared builder that prunes empty optional branches.
 */
using System.Linq;
using System.Xml.Linq;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Generation
{
    internal static class XmlExtensions
    {
        private static readonly XNamespace xmlNamespace = XNamespace.Get("http://www.six-interbank-clearing.com/de/pain.008.001.02.ch.03.xsd");

        private static string xsiAttributeValue = "http://www.w3.org/2001/XMLSchema-instance";
        private static string schemaLocationAttributeValue = "http://www.six-interbank-clearing.com/de/pain.008.001.02.ch.03.xsd  pain.008.001.02.ch.03.xsd";

        public static XName GetXName(string name)
        {
            return xmlNamespace + name;
        }

        /// <summary>
        /// Returns null when every item is null, so empty optional elements vanish from the output.
        /// </summary>
        public static XElement GetXElement(string name, params object[] content)
        {
            // Pruning works bottom-up: GetXElement("Othr", GetXElement("Id", account.Number)) with
            // a null Number receives a null inner result, so Othr is dropped too. A non-null empty
            // list still counts as content and keeps its element.
            if (content == null || content.All(e => e == null))
            {
                return null;
            }

            return new XElement(GetXName(name), content);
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
