namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System.Collections.Generic;
    using Converter = Quanotra.Pain.Converter.Tools.Converter;

    /// <summary>
    /// Field accessors for a type 37 (international) record, read by fixed offsets from the
    /// 700-character line.
    /// </summary>
    internal sealed class Opae37Part : OpaePart
    {

        /// <summary>
        /// 3x, ISO, mandatory
        /// </summary>
        public string Currency
        {
            get
            {
                return this.GetTextAt(50, 3);
            }
        }

        /// <summary>
        /// Dollars/cents format
        /// </summary>
        public decimal Amount
        {
            get
            {
                var amount = this.GetTextAt(53, 13);
                return Converter.ParseOpaeDecimal(amount);
            }
        }

        /// <summary>
        /// Two characters at offset 70; this is used both for the creditor address and as the bank
        /// country when there is no SWIFT code.
        /// </summary>
        public string BeneficiaryCountry
        {
            get
            {
                return this.GetTextAt(70, 2);
            }
        }


        public string BeneficiaryFinancialInstitutionSwift
        {
            get
            {
                return this.GetTextAt(72, 15).Trim();
            }
        }

        public string BeneficiaryAccountNumber
        {
            get
            {
                return this.GetTextAt(87, 35).Trim();
            }
        }

        public string BeneficiaryFinancialInstitutionName
        {
            get
            {
                return this.GetTextAt(122, 35).Trim();
            }
        }

        public string BeneficiaryFinancialInstitutionPostCode
        {
            get
            {
                // Only trailing whitespace is trimmed, so leading spaces in the post code are
                // kept; the same holds for the beneficiary post code.
                return this.GetTextAt(227, 10).TrimEnd(new char[0]);
            }
        }

        public string BeneficiaryFinancialInstitutionTownName
        {
            get
            {
                return this.GetTextAt(237, 25).Trim();
            }
        }


        public string BeneficiaryName
        {
            get
            {
                return this.GetTextAt(262, 35).Trim();
            }
        }


        public string BeneficiaryPostCode
        {
            get
            {
                return this.GetTextAt(367, 10).TrimEnd(new char[0]);
            }
        }

        public string BeneficiaryTownName
        {
            get
            {
                return this.GetTextAt(377, 25).Trim();
            }
        }

        public IEnumerable<string> CommunicationLines
        {
            get
            {
                // Up to four 35-character lines from offset 402, with blank lines left out, so
                // fewer than four may come back.
                return this.GetLinesAt(402, 4, 35);
            }
        }

        /// <summary>
        /// others are OUR | SHA | BEN
        /// 
        /// 7.2.1.13 Charges 3 (SHA)
        /// "Allowable values for this field are: “BEN”, “OUR” or spaces.
        /// 
        /// BEN signifies details from NotifyPayment where the Establishment Bank
        /// must charge all fees against the beneficiary bank account
        /// 
        /// OUR signifies details from NotifyPayment where the Establishment
        /// Bank must charge all fees against the ordering Party bank account."
        /// </summary>
        public string Charges
        {
            get
            {
                // Trimmed, so a field of spaces becomes an empty string, which the payment mapping
                // treats as shared charges.
                return this.GetTextAt(542, 3).Trim();
            }
        }

        public string OrderingPartyName
        {
            get
            {
                return this.GetTextAt(546, 35).Trim();
            }
        }

        public Opae37Part(string data)
            : base(data)
        {
        }
    }
}
