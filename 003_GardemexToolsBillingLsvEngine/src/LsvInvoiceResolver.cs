/*
 * An LSV-specific InvoiceResolver that only passes the template name to its base class.
 */
using Gardemex.Tools.Billing.Shared.Xml;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public sealed class LsvInvoiceResolver : InvoiceResolver
    {
        public LsvInvoiceResolver(string templateName) : base(templateName)
        {
        }
    }
}
