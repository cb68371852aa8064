/*
 * Holds the values read from a Gardemex invoice for a FIS factoring delivery and passes them to an
 * InvoiceResolver as keyword values for the FIS invoice template. FisExtractor fills the
 * properties, and FisEngine then calls Bind before generating the XML. Each declared property is
 * added under its own @fis keyword, after the base class has bound its own values.
 */
using Gardemex.Tools.Billing.Shared.Xml;

namespace Gardemex.Tools.Billing.Factoring.Fis.Engine
{
    public sealed class FisConfig : BaseConfig
    {
        public string FisTransactionID { get; set; }

        public string FisContractID { get; set; }

        public string FisBillTypeID { get; set; }

        public string FisCustomerType { get; set; }

        public string FisCreditWorthinessID { get; set; }

        public string FisDeliveryCompanyName { get; set; }

        public string FisDeliveryFamilyName { get; set; }

        public string FisDeliveryGivenName { get; set; }

        public string FisDeliveryAddress1 { get; set; }

        public string FisDeliveryAddress2 { get; set; }

        public string FisDeliveryPOBox { get; set; }

        public string FisDeliveryZip { get; set; }

        public string FisDeliveryCity { get; set; }

        public string FisDeliveryCountry { get; set; }

        /// <summary>
        /// Holds several LineItem elements joined as XML text rather than a plain value, so
        /// FisInvoiceResolver marks its keyword as raw XML.
        /// </summary>
        public string FisLineItems { get; set; }

        public string FisTaxDetails { get; set; }

        /// <summary>
        /// Kept as a decimal and passed to the resolver unconverted, unlike the string properties.
        /// </summary>
        public decimal FisTaxAmount { get; set; }

        public string FisSenderID { get; set; }

        public string FisRecipientID { get; set; }

        /// <summary>
        /// Selects the server; FisClient accepts only "test" or "production", in any letter case.
        /// </summary>
        public string FisMode { get; set; }

        public string FisCreditorID { get; set; }

        public string FisTaxID { get; set; }

        public override void Bind(InvoiceResolver resolver)
        {
            // Set before base.Bind, so the base binding already runs with the ISO year-month-day
            // format.
            resolver.DefaultDateFormat = "yyyy-MM-dd";
            base.Bind(resolver);

            resolver.Add("@fisSenderID", FisSenderID);
            resolver.Add("@fisRecipientID", FisRecipientID);
            // Uppercased for the template, so "test" becomes "TEST". A null mode would throw here,
            // which FisExtractor prevents by requiring Mode.
            resolver.Add("@fisMode", FisMode.ToUpperInvariant());
            resolver.Add("@fisContractID", FisContractID);
            resolver.Add("@fisBillTypeID", FisBillTypeID);
            resolver.Add("@fisCreditorID", FisCreditorID);
            resolver.Add("@fisCreditWorthinessID", FisCreditWorthinessID);
            resolver.Add("@fisCustomerType", FisCustomerType);
            resolver.Add("@fisTransactionID", FisTransactionID);
            resolver.Add("@fisTaxID", FisTaxID);
            resolver.Add("@fisDeliveryCompanyName", FisDeliveryCompanyName);
            resolver.Add("@fisDeliveryFamilyName", FisDeliveryFamilyName);
            resolver.Add("@fisDeliveryGivenName", FisDeliveryGivenName);
            resolver.Add("@fisDeliveryAddress1", FisDeliveryAddress1);
            resolver.Add("@fisDeliveryAddress2", FisDeliveryAddress2);
            resolver.Add("@fisDeliveryPOBox", FisDeliveryPOBox);
            resolver.Add("@fisDeliveryZip", FisDeliveryZip);
            resolver.Add("@fisDeliveryCity", FisDeliveryCity);
            resolver.Add("@fisDeliveryCountry", FisDeliveryCountry);
            // These two keywords carry XML fragments built by FisExtractor, not escaped text.
            resolver.Add("@fisLineItems", FisLineItems);
            resolver.Add("@fisTaxDetails", FisTaxDetails);
            resolver.Add("@fisTaxAmount", FisTaxAmount);
        }
    }
}
