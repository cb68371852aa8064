using System.IO;
using System.Text;
using System.Xml.Linq;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Generation
{
    /// <summary>
    /// A generated pain.008 document and the name it is saved under.
    /// </summary>
    internal sealed class DebitDirectFile
    {
        public DebitDirectFile(string fileName, XDocument content)
        {
            FileName = fileName;
            Content = content;
        }

        public string FileName { get; }
        public XDocument Content { get; }

        /// <summary>
        /// The document as text, with an utf-8 XML declaration.
        /// </summary>
        public string Raw()
        {
            using (var writer = new Utf8StringWriter())
            {
                Content.Save(writer);
                return writer.ToString();
            }
        }

        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
