/*
 * Holds the Paynet-specific invoice values and publishes them, together with the base values, to
 * an invoice resolver under @pn keywords.
 */
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Xml;
using System;

namespace Gardemex.Tools.Billing.Paynet.Engine
{
    public class PaynetConfig : BaseConfig
    {
        private static readonly string SixPaymentServicesPid = "41010106799303734";

        public PaynetConfig()
        {
        }

        public override void Bind(InvoiceResolver resolver)
        {
            base.Bind(resolver);
            // Base keywords are bound first; these add the Paynet ones, with the message date
            // taken from the clock at bind time.
            resolver.Add("@pnBillAccountID", PnBillAccountID);
            resolver.Add("@pnMessageDate", DateTime.Now);
            resolver.Add("@pnDueDate", PnDueDate);
            resolver.Add("@pnSystemID", PnSystemID);
            resolver.Add("@pnAttachment", PnAttachment);
            resolver.Add("@pnTax", PnTaxElement);
            // The VAT total is derived; for example, 107.70 inclusive minus 100.00 exclusive gives
            // 7.70.
            resolver.Add("@pnVatTotal", TotalInclusiveTax - TotalExclusiveTax);
            resolver.Add("@pnDeliveryID", PnDeliveryID);
            resolver.Add("@pnBillerTaxID", PnBillerTaxID);
        }

        /// <summary>
        /// A fixed constant that does not depend on the invoice.
        /// </summary>
        public string PnSystemID { get { return SixPaymentServicesPid; } }
        public string PnBillAccountID { get; set; }
        public byte[] PnAttachment { get; set; }
        public string PnTaxElement { get; set; }
        public string PnDeliveryID { get; set; }
        public string PnBillerTaxID { get; set; }
        public DateTime PnDueDate { get; set; }
    }
}
