/*
 * Reads the fields of a DTA type-836 record from exactly five blocks, each at a fixed offset and
 * width through the DtaPart accessors. Single fields come from GetStringAt, some trimmed or parsed
 * into dates and decimals. Multi-line fields come from GetStringsAt as fixed-width 35-character
 * lines.
 */
using Quanotra.Pain.Converter.Tools;
using System;
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.DtaToPain
{
    internal sealed class Dta836Part : DtaPart
    {
        internal Dta836Part(IEnumerable<Block> blocks)
            : base(blocks)
        {
        }

        /// <summary>
        /// Minimum and maximum are both 5, so the constructor requires block numbers 01 through 05
        /// to all be present.
        /// </summary>
        protected override int MinBlockNumber
        {
            get { return 5; }
        }

        protected override int MaxBlockNumber
        {
            get { return 5; }
        }

        public string ReferenceNumber
        {
            get { return GetStringAt(0, 58, 11); }
        }

        public string AccountToBeDebited
        {
            get { return GetStringAt(0, 69, 24).TrimEnd(); }
        }

        public DateTime PaymentAmountDate
        {
            get { return Tools.Converter.ParseDateTime(GetStringAt(0, 93, 6)); }
        }

        public string PaymentAmountCurrency
        {
            get { return GetStringAt(0, 99, 3); }
        }

        public decimal PaymentAmountValue
        {
            // Fifteen characters from offset 102 are trimmed on the right and parsed by
            // ParseDtaDecimal; a badly formatted value throws when the property is read.
            get { return Tools.Converter.ParseDtaDecimal(GetStringAt(0, 102, 15).TrimEnd()); }
        }

        public IEnumerable<string> OrderingPartyAddress
        {
            // Three 35-character slices of block index 1 start at 14, 49 and 84; blank slices are
            // skipped.
            get { return GetStringsAt(1, 14, 3, 35); }
        }

        public string BeneficiaryInstitutionType
        {
            get { return GetStringAt(2, 2, 1); }
        }

        public IEnumerable<string> BeneficiaryInstitution
        {
            // Two institution lines start at offsets 3 and 38 of block index 2.
            get { return GetStringsAt(2, 3, 2, 35); }
        }

        public string BeneficiaryIban
        {
            get { return GetStringAt(2, 73, 35).TrimEnd(); }
        }

        public IEnumerable<string> Beneficiary
        {
            get { return GetStringsAt(3, 2, 3, 35); }
        }

        public string PurposeType
        {
            get { return GetStringAt(4, 2, 1); }
        }

        public IEnumerable<string> Purpose
        {
            get { return GetStringsAt(4, 3, 3, 35); }
        }

        public string Charges
        {
            // A single character at offset 108 of block index 4, returned as read.
            get { return GetStringAt(4, 108, 1); }
        }
    }
}
