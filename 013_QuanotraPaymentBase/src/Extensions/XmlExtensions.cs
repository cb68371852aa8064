/*
 * Helpers that build LINQ to XML names and elements in the empty namespace.
 */
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Payment.Base.Extensions
{
    public static class XmlExtensions
    {
        private static readonly XNamespace xmlNamespace = "";

        public static XName GetXName(this string name)
        {
            return xmlNamespace + name;
        }

        public static XElement GetXElement(this string name, params object[] content)
        {
            // When content is null or every item is null, the method returns null instead of an
            // empty element, and XElement constructors skip null content when this result is
            // nested.
            if (content == null || content.All(e => e == null))
            {
                return null;
            }
            else
            {
                return new XElement(name.GetXName(), content);
            }
        }
    }
}
