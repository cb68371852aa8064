/*
 * Reads, from fixed positions of any OPAE line, the requested execution date, the ordering party's
 * account, the transaction type code and the transaction number. OpaePayment builds one for each
 * line to decide which record class parses the rest of it.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System;
    using Converter = Quanotra.Pain.Converter.Tools.Converter;

    internal sealed class OpaeHeaderPart : OpaePart
    {
        public DateTime RequestedExecutionDate
        {
            get
            {
                var date = this.GetTextAt(3, 6);
                return Converter.ParseDateTime(date);
            }
        }

        public string OrderingPartyAccountNumber
        {
            get
            {
                // The nine characters are returned untrimmed, so any padding is passed on to the
                // debtor builders.
                return this.GetTextAt(15, 9);
            }
        }

        public OpaeTransactionType TransactionType
        {
            get
            {
                // The two-character code at offset 35 selects the record type, with "00" and "97"
                // marking header and footer lines. Any code not listed throws a
                // NotImplementedException, which stops the enumeration in ReadOpaePayments at that
                // line.
                var code = this.GetTextAt(35, 2);
                switch (code)
                {
                    case "00":
                        return OpaeTransactionType.Header;
                    case "22":
                        return OpaeTransactionType.Opae22;
                    case "24":
                        return OpaeTransactionType.Opae24;
                    case "27":
                        return OpaeTransactionType.Opae27;
                    case "28":
                        return OpaeTransactionType.Opae28;
                    case "32":
                        return OpaeTransactionType.Opae32;
                    case "34":
                        return OpaeTransactionType.Opae34;
                    case "37":
                        return OpaeTransactionType.Opae37;
                    case "38":
                        return OpaeTransactionType.Opae38;
                    case "97":
                        return OpaeTransactionType.Footer;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public string TransactionNumber
        {
            get
            {
                return this.GetTextAt(37, 6);
            }
        }

        public OpaeHeaderPart(string data)
            : base(data)
        {
        }
    }
}
