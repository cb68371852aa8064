/*
 * Produces invoice XML from a template embedded as a resource in the assembly that calls Generate.
 * Each @ token is replaced through the resolver, and the resolver's post-processing then runs on
 * the whole text. The result is parsed once, so malformed output raises an XmlException instead of
 * being returned.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Gardemex.Tools.Billing.Shared.Xml
{
    public static class InvoiceProducer
    {
        /// <summary>
        /// Assembly.GetCallingAssembly must see the code that calls Generate; if Generate were
        /// inlined, the frame above could be reported and the template looked up in that assembly
        /// instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Generate(InvoiceResolver resolver)
        {
            string result = ProcessTemplate(Assembly.GetCallingAssembly(), resolver.Template, resolver.Resolve, resolver.ApplyPostProcessing, resolver.IsRawXml);

            ValidateXml(result);

            return result;
        }

        public static string ProcessTemplate(Assembly assembly, string templateName, Func<string, string> resolver, Func<string, string> postProcessing, Func<string, bool> isRawXml)
        {
            string templateProcessed = ApplyTransform(ReadXmlInvoiceTemplate(assembly, templateName), resolver, isRawXml);

            templateProcessed = postProcessing(templateProcessed);

            return templateProcessed;
        }

        private static void ValidateXml(string result)
        {
            // With XmlResolver null, external resources are not fetched; the parsed document is
            // discarded, and only a parse failure matters.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
            var reader = XmlReader.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(result)), settings);
            var doc = new XmlDocument();
            doc.Load(reader);
        }

        private static string ApplyTransform(string template, Func<string, string> resolver, Func<string, bool> isRawXml)
        {
            var result = new StringBuilder();

            int start = 0;
            while (start < template.Length)
            {
                int index = template.IndexOf('@', start);
                if (index < 0) break;

                result.Append(template.Substring(start, index - start));

                // A token runs from @ to the next white space, < or double quote, or to the end;
                // in <ID>@bsDocumentID</ID> it is @bsDocumentID. Every @ starts a token, so each
                // one needs a resolver entry or Resolve throws ArgumentException.
                var end = index;
                while (end < template.Length)
                {
                    char c = template[end];
                    if (char.IsWhiteSpace(c) || c == '<' || c == '"') break;
                    end++;
                }

                string value = template.Substring(index, end - index);
                // Values are XML-escaped, so '&', '<' and quotes are safe inside elements and
                // attributes; XML fragments are inserted as they stand.
                result.Append(isRawXml(value) ? resolver(value) : System.Security.SecurityElement.Escape(resolver(value)));

                start = end;
            }

            result.Append(template.Substring(start));

            return result.ToString();
        }

        private static string ReadXmlInvoiceTemplate(Assembly assembly, string template)
        {
            // The name must match a manifest resource name exactly; for an unknown name the stream
            // is null and the StreamReader constructor throws.
            using (var stream = assembly.GetManifestResourceStream(template))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
