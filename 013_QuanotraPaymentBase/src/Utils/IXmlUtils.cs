/*
 * Contract for checking an XDocument against a schema and writing it out as UTF-8 text.
 */
using System.Xml.Linq;

namespace Quanotra.Payment.Base.Utils
{
    public interface IXmlUtils
    {
        void Validate(XDocument xmlDoc, string xmlSchema, string targetNamespace);

        string MakeUtf8String(XDocument doc);
    }
}
