using Quanotra.Common.Support;
using Quanotra.Pain.Converter.Tools;
using System.Collections.Generic;
using System;

namespace Quanotra.Pain.Converter.DtaToPain
{
    /// <summary>
    /// Record with 4 to 6 blocks; block 5, the payment instructions, is optional.
    /// </summary>
    internal sealed class Dta830Part
        : DtaPart
    {
        internal Dta830Part(IEnumerable<Block> blocks)
            : base(blocks)
        {
        }

        protected override int MinBlockNumber => 4;

        protected override int MaxBlockNumber => 6;

        /// <summary>
        /// The EZAG user number as a string.
        /// </summary>
        public string ReferenceNumber
            => this.GetStringAt(0, 58, 11);

        /// <summary>
        /// The BC debit account number as a string.
        /// </summary>
        public string AccountToBeDebited
            => this.GetStringAt(0, 69, 24).TrimEnd();

        /// <summary>
        /// The payment amount date.
        /// </summary>
        public DateTime PaymentAmountDate
            => Tools.Converter.ParseDateTime(this.GetStringAt(0, 93, 6));

        /// <summary>
        /// The payment amount currency.
        /// </summary>
        public string PaymentAmountCurrency
            => this.GetStringAt(0, 99, 3);

        /// <summary>
        /// The payment amount value.
        /// </summary>
        public decimal PaymentAmountValue
            => Tools.Converter.ParseDtaDecimal(this.GetStringAt(0, 102, 15).TrimEnd());

        /// <summary>
        /// The debtor address.
        /// </summary>
        public IEnumerable<string> OrderingPartyAddress
            => this.GetStringsAt(1, 14, 4, 24);

        /// <summary>
        /// The type of creditor financial institution.
        /// </summary>
        public string BeneficiaryInstitutionType
            => this.GetStringAt(2, 2, 1);

        /// <summary>
        /// The creditor financial institution.
        /// </summary>
        public string BeneficiaryInstitutionNumber
            => this.GetStringAt(2, 6, 21).TrimEnd();

        /// <summary>
        /// The creditor financial institution.
        /// </summary>
        public IEnumerable<string> BeneficiaryInstitutionData
            => this.GetStringsAt(2, 27, 4, 24);

        /// <summary>
        /// Indicate whether or not the creditor financial institution
        /// is a domestic financial institution.
        /// </summary>
        public bool IsDomesticFinancialInstitution
            => this.GetStringAt(2, 123, 5)[0] == '0';

        /// <summary>
        /// The creditor/beneficiary account number.
        /// </summary>
        public string BeneficiaryAccountNumber
            => this.GetStringAt(3, 5, 21).TrimEnd();

        /// <summary>
        /// The creditor/beneficiary address.
        /// </summary>
        public IEnumerable<string> BeneficiaryAddress
            => this.GetStringsAt(3, 26, 4, 24);

        /// <summary>
        /// Payment reason.
        /// </summary>
        public IEnumerable<string> PaymentReason
            => this.GetStringsAt(4, 2, 4, 30);

        /// <summary>
        /// Payment instructions.
        /// </summary>
        public IEnumerable<string> PaymentInstructions
            => this.GetStringsAt(5, 2, 4, 30);
    }
}
