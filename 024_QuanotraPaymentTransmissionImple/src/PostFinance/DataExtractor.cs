namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Reads values from the XML answers of the PostFinance server.
    /// </summary>
    internal class DataExtractor
    {
        /// <summary>
        /// Text of the first element under the first parent of that name, or null when either is
        /// missing or the answer is not XML.
        /// </summary>
        public string ExtractTextElement(string response, string parent, string element)
        {
            var found = this.ExtractElements(response, parent, element).FirstOrDefault();
            return found != null ? found.Value : null;
        }

        /// <summary>
        /// All elements of that name under the first parent of that name, in document order.
        /// </summary>
        public IEnumerable<XElement> ExtractElements(string response, string parent, string element)
        {
            XDocument document;

            try
            {
                document = XDocument.Parse(response);
            }
            catch (XmlException)
            {
                return Enumerable.Empty<XElement>();
            }

            var parentElement = document.Descendants(parent).FirstOrDefault();
            return parentElement != null ? parentElement.Elements(element) : Enumerable.Empty<XElement>();
        }

        public static DataExtractor Instance
        {
            get
            {
                if (DataExtractor.instance == null)
                {
                    DataExtractor.instance = new DataExtractor();
                }

                return DataExtractor.instance;
            }
        }

        private DataExtractor()
        {
        }

        private static DataExtractor instance;
    }
}
