using Quanotra.Common.Support;
using Quanotra.Pain.Converter.Tools;
using System.Collections.Generic;
using System;

namespace Quanotra.Pain.Converter.DtaToPain
{
    /// <summary>
    /// Bank/postal record. It has 3 to 5 blocks; blocks 3 and 4 are optional.
    /// </summary>
    internal sealed class Dta827Part
        : DtaPart
    {
        internal Dta827Part(IEnumerable<Block> blocks)
            : base(blocks)
        {
        }

        protected override int MinBlockNumber => 3;

        protected override int MaxBlockNumber => 5;

        /// <summary>
        /// The ESR user number as a string.
        /// </summary>
        public string ReferenceNumber
            => this.GetStringAt(0, 58, 11);

        /// <summary>
        /// The BC debit account number as a string.
        /// </summary>
        public string AccountToBeDebited
            => this.GetStringAt(0, 69, 24).TrimEnd();

        /// <summary>
        /// The payment amount currency.
        /// </summary>
        public string PaymentAmountCurrency
            => this.GetStringAt(0, 99, 3);

        /// <summary>
        /// The payment amount value.
        /// </summary>
        public decimal PaymentAmountValue
            => Tools.Converter.ParseDtaDecimal(this.GetStringAt(0, 102, 12).TrimEnd());

        /// <summary>
        /// The debtor address.
        /// </summary>
        public IEnumerable<string> OrderingPartyAddress
            => this.GetStringsAt(1, 2, 4, 24);

        /// <summary>
        /// The creditor/beneficiary account number as a string.
        /// </summary>
        public string BeneficiaryAccountNumber
            => this.GetStringAt(2, 5, 27).TrimEnd();

        /// <summary>
        /// The creditor/beneficiary address.
        /// </summary>
        public IEnumerable<string> BeneficiaryAddress
            => this.GetStringsAt(2, 32, 4, 24);

        /// <summary>
        /// The payment reason.
        /// </summary>
        public IEnumerable<string> PaymentReason
            => this.GetStringsAt(3, 2, 4, 28);

        /// <summary>
        /// The end beneficiary account number as a string.
        /// </summary>
        public string EndBeneficiaryAccountNumber
            => this.GetStringAt(4, 5, 27)?.TrimEnd();

        /// <summary>
        /// The end beneficiary address.
        /// </summary>
        public IEnumerable<string> EndBeneficiaryAddress
            => this.GetStringsAt(4, 32, 4, 24);
    }
}
