/*
 * Validates an XDocument against a schema given as text. It also serializes documents to strings
 * whose XML declaration names UTF-8, using a StringWriter subclass that reports an uppercase UTF-8
 * encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Base.Implementation.Utils
{
    internal class XmlUtils : IXmlUtils
    {
        public void Validate(XDocument xmlDoc, string xmlSchema, string targetNamespace)
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();

            // Load the XML Schema into an XmlReader.
            schemaSet.Add(targetNamespace, XmlReader.Create(new StringReader(xmlSchema)));

            // With no handler, validation throws XmlSchemaValidationException at the first error
            // instead of collecting warnings.
            xmlDoc.Validate(schemaSet, null);
        }

        private class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter(StringBuilder sb)
                : base(sb)
            {
            }

            /// <summary>
            /// StringWriter reports UTF-16 by default, which Save would write into the declaration;
            /// this override makes it UTF-8.
            /// </summary>
            public override Encoding Encoding
            {
                get { return new UpperCaseUTF8Encoding(false); }
            }
        }

        private class UpperCaseUTF8Encoding : UTF8Encoding
        {
            public UpperCaseUTF8Encoding()
            {
            }

            public UpperCaseUTF8Encoding(bool encoderShouldEmitUTF8Identifier)
                : base(encoderShouldEmitUTF8Identifier)
            {
            }

            public override string WebName
            {
                // Uppercases the declared name, so the declaration reads encoding="UTF-8" rather
                // than "utf-8".
                get { return base.WebName.ToUpper(); }
            }
        }

        public string MakeUtf8String(XDocument doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");

            StringBuilder buffer = new StringBuilder();
            using (TextWriter writer = new Utf8StringWriter(buffer))
            {
                doc.Save(writer);
            }
            // The result is still a .NET string; only the declaration says UTF-8.
            return buffer.ToString();
        }
    }
}
