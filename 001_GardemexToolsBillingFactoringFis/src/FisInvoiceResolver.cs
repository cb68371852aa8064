/*
 * Resolves keywords for the FIS template, and treats the two keywords holding XML fragments, line
 * items and tax details, as raw XML.
 */
using Gardemex.Tools.Billing.Shared.Xml;

namespace Gardemex.Tools.Billing.Factoring.Fis.Engine
{
    public sealed class FisInvoiceResolver : InvoiceResolver
    {
        public FisInvoiceResolver(string templateName) : base(templateName)
        {
        }

        public override bool IsRawXml(string keyword)
        {
            return keyword == "@fisLineItems" || keyword == "@fisTaxDetails";
        }
    }
}
