/*
 * Adds nothing to InvoiceResolver; its constructor only passes the template name through to the
 * base constructor.
 */
namespace Gardemex.Tools.Billing.Lsv.Engine
{
    #region Using directives

    using Gardemex.Tools.Billing.Shared.Xml;

    #endregion Using directives

    internal class DDInvoiceResolver : InvoiceResolver
    {
        #region Constructors

        public DDInvoiceResolver(string templateName)
            : base(templateName)
        {
        }

        #endregion Constructors
    }
}
