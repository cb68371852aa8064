/*
 * Reads the fields of an OPAE type 28 record from fixed positions in the 700-character line held
 * by OpaePart. It trims padding and strips leading zeros so that the account and reference numbers
 * come out in their short forms.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System;
    using Converter = Quanotra.Pain.Converter.Tools.Converter;

    internal sealed class Opae28Part : OpaePart
    {

        /// <summary>
        /// 3x, Always "CHF" for ISR/BVR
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


        public string IsrAccountNumber
        {
            get
            {
                // An empty char array makes TrimStart drop leading whitespace, and then four
                // leading zeros are cut, so "000012345" becomes the five-digit "12345" that
                // IsrReferenceNumber tests for.
                var isrAccount = this.GetTextAt(74, 9).TrimStart(new char[0]);
                if (isrAccount.StartsWith("0000", StringComparison.Ordinal))
                {
                    return isrAccount.Substring(4);
                }

                return isrAccount;
            }
        }

        public string IsrReferenceNumber
        {
            get
            {
                // The reference field is 27 characters. With a five-digit account only the last 15
                // characters are kept; otherwise eleven leading zeros are cut to leave 16, and any
                // other value is returned whole.
                var referenceNumber = this.GetTextAt(83, 27);
                if (this.IsrAccountNumber.Length == 5)
                {
                    // 5.4 ISR reference number	16
                    return referenceNumber.Substring(12);
                }

                if (referenceNumber.StartsWith("00000000000", StringComparison.Ordinal))
                {
                    // 5.2.1 ISR reference number	16
                    return referenceNumber.Substring(11);
                }

                return referenceNumber;
            }
        }

        public string OrderingPartyName
        {
            get
            {
                return this.GetTextAt(145, 35).Trim();
            }
        }

        public string BeneficiaryName
        {
            get
            {
                return this.GetTextAt(110, 35).Trim();
            }
        }

        public Opae28Part(string data)
            : base(data)
        {
        }
    }
}
