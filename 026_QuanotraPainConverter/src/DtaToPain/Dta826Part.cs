using Quanotra.Common.Support;
using Quanotra.Pain.Converter.Tools;
using System.Collections.Generic;
using System;

namespace Quanotra.Pain.Converter.DtaToPain
{
    /// <summary>
    /// ISR record. It must consist of exactly 3 blocks.
    /// </summary>
    internal sealed class Dta826Part
        : DtaPart
    {
        internal Dta826Part(IEnumerable<Block> blocks)
            : base(blocks)
        {
        }

        protected override int MinBlockNumber => 3;

        protected override int MaxBlockNumber => 3;

        /// <summary>
        /// Retrieves the ISR/ESR user number as a string.
        /// </summary>
        public string ReferenceNumber => this.GetStringAt(0, 58, 11);

        /// <summary>
        /// Retrieves the account to be debitted as a string.
        /// </summary>
        public string AccountToBeDebited => this.GetStringAt(0, 69, 24).TrimEnd();

        /// <summary>
        /// Retrieves the payment amount currency as a string.
        /// </summary>
        public string PaymentAmountCurrency => this.GetStringAt(0, 99, 3);

        /// <summary>
        /// Retrieves the payment amount value as a decimal.
        /// </summary>
        public decimal PaymentAmountValue => Tools.Converter.ParseDtaDecimal(this.GetStringAt(0, 102, 12).TrimEnd());

        /// <summary>
        /// Retrieves the address of the debitor/ordering party (e.g. client of a bank).
        /// </summary>
        public IEnumerable<string> OrderingPartyAddress => this.GetStringsAt(1, 2, 4, 20);

        /// <summary>
        /// Retrieves the address of the creditor/beneficiary.
        /// </summary>
        public IEnumerable<string> BeneficiaryAddress => this.GetStringsAt(2, 14, 4, 20);

        /// <summary>
        /// Retrieves the ISR/ESR account number.
        /// In English this is sometimes called the "participant number".
        /// The variable length ISR/ESR account number was standardised on
        /// 31 January 2013 in a 9-digit fixed length, which means that numbers
        /// with a length under 9 had to be padded with leading zeroes.
        /// </summary>
        public string BeneficiaryIsrAccountNumber
        {
            get
            {
                // Reads the 9-character field at offset 5 of block 2.
                var number = this.GetStringAt(2, 5, 9);
                if (number.StartsWith("0000", StringComparison.Ordinal))
                {
                    // An old 5-digit ISR/ESR account number extended to
                    // 9 digits starts with a leading "0000", followed by the
                    // old 5-digit ISR/ESR account number.
                    return number.Substring(4);
                }

                return number;
            }
        }

        /// <summary>
        /// Retrieves the ISR/ESR reference number.
        /// </summary>
        public string IsrReferenceNumber
        {
            get
            {
                var number = this.GetStringAt(2, 94, 27);
                // This calls the account getter, so the reference length rule depends on the
                // 4-zero stripping above. For example, "000012345" yields "12345", and this branch
                // then only trims trailing spaces.
                if (BeneficiaryIsrAccountNumber.Length == 5)
                {
                    // In case of 5-digit ISR/ESR account numbers, there can be
                    // less than 27 digits in the ISR/ESR reference number as
                    // we are receiving it; These unpopulated digits are always
                    // completed with spaces.
                    return number.TrimEnd();
                }

                // For 9-digit accounts, a 27-character reference with 11 leading zeros is cut to
                // its last 16 characters. Any other value is returned unchanged, untrimmed.
                if (number.StartsWith("00000000000", StringComparison.Ordinal))
                {
                    // The old 16-digit ISR/ESR reference number was extended
                    // to 27 digits with leading zeroes. With this extension,
                    // these 27-digit ISR/ESR reference numbers all start
                    // with a leading "00000000000". This is then followed by
                    // the old 16-digit ISR/ESR reference number.
                    return number.Substring(11);
                }

                return number;
            }
        }
    }
}
