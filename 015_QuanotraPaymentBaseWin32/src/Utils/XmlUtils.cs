using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Base.Win32.Utils
{
    /// <summary>
    /// <see cref="IXmlUtils"/> implementation for the Quanotra system.
    /// </summary>
    internal class XmlUtils : IXmlUtils
    {
        /// <summary>
        /// Validates an XML document based on its XSD schema.
        /// A <see cref="XmlSchemaValidationException"/> is thrown if the document is not valid.
        /// </summary>
        /// <param name="xmlDoc">The document to validate</param>
        /// <param name="xmlSchema">The XSD schema as an XML string</param>
        /// <param name="targetNamespace">The target namespace</param>
        public void Validate(XDocument xmlDoc, string xmlSchema, string targetNamespace)
        {
            XmlSchemaSet schema = new XmlSchemaSet();
            // The schema is compiled for the given namespace, so elements in any other namespace
            // are not checked against it.
            schema.Add(targetNamespace, XmlReader.Create(new StringReader(xmlSchema)));

            // With a null handler, the first validation error is thrown as an
            // XmlSchemaValidationException.
            xmlDoc.Validate(schema, null);
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default, and XDocument.Save writes that encoding into the
        /// XML declaration; this override makes the declaration say UTF-8.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter(StringBuilder sb)
                : base(sb)
            {
            }

            public override Encoding Encoding => Encoding.UTF8;
        }

        /// <summary>
        /// Converts an XML document to a string encoded in UTF-8.
        /// </summary>
        public string MakeUtf8String(XDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            StringBuilder builder = new StringBuilder();
            using (StringWriter sw = new Utf8StringWriter(builder))
            {
                // The declaration written here takes its encoding from the writer's Encoding
                // property.
                doc.Save(sw);
            }

            return builder.ToString();
        }
    }
}
