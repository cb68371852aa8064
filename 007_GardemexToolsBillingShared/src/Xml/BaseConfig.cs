/*
 * Holds the invoice values that BaseExtractor.Extract reads from the XML and passes them to an
 * InvoiceResolver, whose keywords the embedded templates reference. Extract fills the properties
 * first. Bind then copies each one into the resolver under an @bs keyword, turning dates into text
 * with the resolver's DefaultDateFormat and amounts with two decimals, so that format must be set
 * before Bind runs.
 */
using System;

namespace Gardemex.Tools.Billing.Shared.Xml
{
    public abstract class BaseConfig
    {
        /// <summary>
        /// InvoiceResolver.Add rejects a keyword that is already present, so Bind can run only once
        /// per resolver. An override may call this base version and add its own keywords, but it
        /// must use Change to replace any value set here.
        /// </summary>
        public virtual void Bind(InvoiceResolver resolver)
        {
            resolver.Add("@bsCreationDateTime", CreationDateTime);
            resolver.Add("@bsDocumentID", DocumentID);
            resolver.Add("@bsDocumentDate", DocumentDate);
            resolver.Add("@bsDocumentInfo", DocumentInfo);
            resolver.Add("@bsFreeText", FreeText);
            resolver.Add("@bsLanguage", Language);
            resolver.Add("@bsStartDate", StartDate);
            resolver.Add("@bsEndDate", EndDate);
            resolver.Add("@bsBillerID", BillerID);
            resolver.Add("@bsBillerCompanyName", BillerCompanyName);
            resolver.Add("@bsBillerFamilyName", BillerFamilyName);
            resolver.Add("@bsBillerGivenName", BillerGivenName);
            resolver.Add("@bsBillerAddress1", BillerAddress1);
            resolver.Add("@bsBillerAddress2", BillerAddress2);
            resolver.Add("@bsBillerZip", BillerZip);
            resolver.Add("@bsBillerCity", BillerCity);
            resolver.Add("@bsBillerCountry", BillerCountry);
            resolver.Add("@bsPayerID", PayerID);
            resolver.Add("@bsPayerCompanyName", PayerCompanyName);
            resolver.Add("@bsPayerFamilyName", PayerFamilyName);
            resolver.Add("@bsPayerGivenName", PayerGivenName);
            resolver.Add("@bsPayerAddress1", PayerAddress1);
            resolver.Add("@bsPayerAddress2", PayerAddress2);
            resolver.Add("@bsPayerPOBox", PayerPOBox);
            resolver.Add("@bsPayerZip", PayerZip);
            resolver.Add("@bsPayerCity", PayerCity);
            resolver.Add("@bsPayerCountry", PayerCountry);
            resolver.Add("@bsEsrFormattedCustomerNumber", EsrFormattedCustomerNumber);
            resolver.Add("@bsEsrReferenceNumber", EsrReferenceNumber);
            resolver.Add("@bsEsrCustomerNumber", EsrCustomerNumber);
            resolver.Add("@bsTotalInclusiveTax", TotalInclusiveTax);
            resolver.Add("@bsTotalExclusiveTax", TotalExclusiveTax);
            resolver.Add("@bsRounding", Rounding);
            resolver.Add("@bsTotalAmount", TotalAmount);
            resolver.Add("@bsCurrency", Currency);
        }

        public string CreationDateTime { get; set; }

        public string DocumentID { get; set; }

        /// <summary>
        /// DocumentDate, StartDate and EndDate hold DateTime.MinValue when their XML element was
        /// absent, because ToDate returns the default for empty text; Bind writes that value like
        /// any other.
        /// </summary>
        public DateTime DocumentDate { get; set; }

        public string DocumentInfo { get; set; }

        public string FreeText { get; set; }

        public string Language { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string BillerID { get; set; }

        public string BillerCompanyName { get; set; }

        public string BillerFamilyName { get; set; }

        public string BillerGivenName { get; set; }

        public string BillerAddress1 { get; set; }

        public string BillerAddress2 { get; set; }

        public string BillerZip { get; set; }

        public string BillerCity { get; set; }

        public string BillerCountry { get; set; }

        public string PayerID { get; set; }

        public string PayerCompanyName { get; set; }

        public string PayerFamilyName { get; set; }

        public string PayerGivenName { get; set; }

        public string PayerAddress1 { get; set; }

        public string PayerAddress2 { get; set; }

        public string PayerPOBox { get; set; }

        public string PayerZip { get; set; }

        public string PayerCity { get; set; }

        public string PayerCountry { get; set; }

        /// <summary>
        /// Needs EsrCustomerNumber to be empty or at least nine characters long, as
        /// ParseEsrCustomerNumber guarantees. For example, 010012345 gives 01, then 001234 with its
        /// leading zeros dropped to 1234, then 5, so the result is 01-1234-5. An empty number
        /// yields empty text, and all-zero middle digits yield an empty middle part.
        /// </summary>
        public string EsrFormattedCustomerNumber
        {
            get
            {
                if (string.IsNullOrEmpty(EsrCustomerNumber))
                {
                    return "";
                }

                string part1 = EsrCustomerNumber.Substring(0, 2);
                string part2 = EsrCustomerNumber.Substring(2, 6).TrimStart(new[] { '0' });
                string part3 = EsrCustomerNumber.Substring(8, 1);

                return part1 + "-" + part2 + "-" + part3;
            }
        }
        
        public string EsrReferenceNumber { get; set; }

        public string EsrCustomerNumber { get; set; }

        /// <summary>
        /// Amounts keep the values ToDecimal parsed, with 0 for an absent element; Bind writes them
        /// with two decimal places.
        /// </summary>
        public decimal TotalInclusiveTax { get; set; }

        public decimal TotalExclusiveTax { get; set; }
        
        public string Currency { get; set; }

        public decimal Rounding { get; set; }

        public decimal TotalAmount { get; set; }
    }
}
