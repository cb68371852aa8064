/*
 * Adjusts the Paynet template output: empty optional elements are removed after rendering, and
 * @pnTax is reported as raw XML.
 */
using Gardemex.Tools.Billing.Shared.Xml;
using System;

namespace Gardemex.Tools.Billing.Paynet.Engine
{
    class PaynetInvoiceResolver : InvoiceResolver
    {
        public PaynetInvoiceResolver(string templateName) : base(templateName)
        { }

        public override string ApplyPostProcessing(string input)
        {
            // Empty pairs are first collapsed to the self-closing form, so the next two
            // replacements remove both spellings.
            return input
              .Replace("<Line-70></Line-70>", "<Line-70/>")
              .Replace("<Line-35></Line-35>", "<Line-35/>")
              .Replace("<Line-70/>", "")
              .Replace("<Line-35/>", "")
              .Replace("<GENERAL-INFO></GENERAL-INFO>", "")
              .Replace(@"<Back-Pack-Container Encode=""Base64""></Back-Pack-Container>", "");
        }

        public override bool IsRawXml(string keyword)
        {
            return keyword == "@pnTax";
        }
    }
}
