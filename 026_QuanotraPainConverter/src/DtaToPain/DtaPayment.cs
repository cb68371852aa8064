/*
 * Turns a flat sequence of DTA blocks into typed payment objects. Create splits the blocks into
 * records, each starting at a header block numbered 01, and drops records that hold only a header.
 * It then reads each header's transaction type and builds the matching part and payment subclass.
 * The result is lazy, so grouping, parsing and validation errors appear only when it is
 * enumerated. Subclasses use the shared header, a fresh end-to-end identification and the salary
 * purpose flag when building their Payment.
 */
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using CreditTransferGenerator = Quanotra.Pain.Converter.Tools.Builder;

namespace Quanotra.Pain.Converter.DtaToPain
{
    internal abstract class DtaPayment
    {
        private readonly DtaHeaderPart dtaHeaderPart;

        protected DtaPayment(
            DtaHeaderPart dtaHeaderPart)
        {
            Quanotra.Common.Support.Extensions.ExceptionThrower.ThrowIfNull(dtaHeaderPart, "dtaHeaderPart");
            this.dtaHeaderPart = dtaHeaderPart;
        }

        public abstract Payment GetPayment();

        protected Generator.Tools.SwiftString1To35 GetEndToEndIdentification()
        {
            // The "N" format gives 32 hex digits without hyphens, which fits the 1 to 35 character
            // limit. Each call makes a new identifier, so calling GetPayment twice gives two
            // different IDs.
            var id = Guid.NewGuid().ToString("N");
            return CreditTransferGenerator.GetEndToEndIdentification(id);
        }

        public DtaHeaderPart DtaHeaderPart
        {
            get
            {
                return this.dtaHeaderPart;
            }
        }

        protected PaymentPurpose? GetPaymentPurpose()
        {
            // SALA is set only for salary or pension records; every other record carries no
            // purpose.
            return this.DtaHeaderPart.IsSalaryOrPensionPayment
                ? (PaymentPurpose?)PaymentPurpose.SALA
                : null;
        }

        public static IEnumerable<DtaPayment> Create(IEnumerable<Block> blocks)
        {
            ExceptionThrower.ThrowIfNull(blocks, "blocks");

            // A group of one block is a header with no transaction part and is skipped instead of
            // being built.
            return GetGroups(blocks)
                .Where(g => g.Count > 1)
                .Select(g => GetDtaPayment(g));
        }

        private static IEnumerable<List<Block>> GetGroups(IEnumerable<Block> blocks)
        {
            // The group is created only when a header arrives, so the first block is expected to
            // be a header numbered 01.
            List<Block> group = null;

            foreach (var block in blocks)
            {
                if (block == null)
                {
                    throw new ArgumentException("Invalid block");
                }

                var number = int.Parse(block.GetStringAt(0, 2));
                var isHeader = number == 1;
                // Each header closes the previous group and opens a new one. The final group is
                // returned after the loop.
                if (isHeader)
                {
                    if (group != null)
                    {
                        yield return group;
                    }
                    group = new List<Block>();
                }
                group.Add(block);
            }

            if (group != null)
            {
                yield return group;
            }
        }

        private static DtaPayment GetDtaPayment(List<Block> group)
        {
            // The header is parsed from the first block, and the same full group, header included,
            // also goes to the part constructor so the part finds block 01 in slot 0.
            var header = new DtaHeaderPart(group[0]);

            switch (header.TransactionType)
            {
                case TransactionType.TA826: return GetDta826Payment(header, group);
                case TransactionType.TA827: return GetDta827Payment(header, group);
                case TransactionType.TA830: return GetDta830Payment(header, group);
                case TransactionType.TA836: return GetDta836Payment(header, group);
                default:
                    throw new NotSupportedException();
            }
        }

        private static Dta826Payment GetDta826Payment(DtaHeaderPart header, List<Block> group)
        {
            return new Dta826Payment(header, new Dta826Part(group));
        }

        private static Dta827Payment GetDta827Payment(DtaHeaderPart header, List<Block> group)
        {
            return new Dta827Payment(header, new Dta827Part(group));
        }

        private static Dta830Payment GetDta830Payment(DtaHeaderPart header, List<Block> group)
        {
            return new Dta830Payment(header, new Dta830Part(group));
        }

        private static Dta836Payment GetDta836Payment(DtaHeaderPart header, List<Block> group)
        {
            return new Dta836Payment(header, new Dta836Part(group));
        }
    }
}
