/*
 * Reads the fields of the single header block (number 01) that starts each DTA record. Values are
 * cut from fixed positions and then normalised: blank clearing numbers become null, dates are
 * parsed, and the transaction code is mapped to TransactionType.
 */
using Quanotra.Pain.Converter.Tools;
using System;
using System.Collections.Generic;

namespace Quanotra.Pain.Converter.DtaToPain
{
    internal sealed class DtaHeaderPart : DtaPart
    {
        /// <summary>
        /// Minimum and maximum are both 1, so the block must carry number 01; any other number
        /// lands outside the one-slot list and is rejected.
        /// </summary>
        public DtaHeaderPart(Block block)
            : base(new List<Block> { block })
        {
        }

        protected override int MinBlockNumber
        {
            get { return 1; }
        }

        protected override int MaxBlockNumber
        {
            get { return 1; }
        }

        public DateTime RequestedProcessingDate
        {
            get { return Tools.Converter.ParseDateTime(GetStringAt(0, 2, 6)); }
        }

        public string BeneficiaryBankClearingNumber
        {
            get
            {
                // Reads 12 characters at offset 8. A blank field gives null.
                var number = GetStringAt(0, 8, 12);

                if (Tools.Converter.IsNullOrWhiteSpace(number))
                {
                    return null;
                }

                // A space at position 5 keeps the whole value, right-trimmed: "12345" followed by
                // spaces gives "12345". Otherwise the five characters from position 2 are taken:
                // "AB12345XYZ  " gives "12345".
                if (number[5] == ' ')
                {
                    return number.TrimEnd();
                }

                return number.Substring(2, 5);
            }
        }

        public string OrderingPartyBankClearingNumber
        {
            get
            {
                // Seven characters at offset 31, returned right-trimmed, or null when blank.
                var number = GetStringAt(0, 31, 7);

                if (Tools.Converter.IsNullOrWhiteSpace(number))
                {
                    return null;
                }

                return number.TrimEnd();
            }
        }

        public TransactionType TransactionType
        {
            get
            {
                // The three-character code at offset 48 selects the type; any other code throws
                // NotSupportedException when the property is read.
                var value = GetStringAt(0, 48, 3);

                switch (value)
                {
                    case "826": return TransactionType.TA826;
                    case "827": return TransactionType.TA827;
                    case "830": return TransactionType.TA830;
                    case "836": return TransactionType.TA836;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public bool IsSalaryOrPensionPayment
        {
            // True only when the character at offset 51 is exactly "1".
            get { return GetStringAt(0, 51, 1) == "1"; }
        }
    }
}
