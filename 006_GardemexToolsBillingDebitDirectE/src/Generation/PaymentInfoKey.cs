/*
 * Grouping key: Equals and GetHashCode decide which transactions share one PmtInf, requiring an
 * equal date, currency and local instrument.
 */
using System;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Generation
{
    /// <summary>
    /// Groups the transactions that go into one PmtInf: same collection date, currency and local
    /// instrument.
    /// </summary>
    internal sealed class PaymentInfoKey
    {
        public PaymentInfoKey(DateTime requestedCollectionDate, string currency, string localInstrument)
        {
            RequestedCollectionDate = requestedCollectionDate;
            Currency = currency;
            LocalInstrument = localInstrument;
        }

        public DateTime RequestedCollectionDate { get; }
        public string Currency { get; }
        public string LocalInstrument { get; }

        public override bool Equals(object obj)
        {
            var other = obj as PaymentInfoKey;

            return other != null
                && RequestedCollectionDate == other.RequestedCollectionDate
                && Currency == other.Currency
                && LocalInstrument == other.LocalInstrument;
        }

        public override int GetHashCode()
        {
            // Equal keys always hash alike, since the hash text keeps only the day of the date.
            // Unequal keys may collide: currency CH with instrument FX and currency CHF with
            // instrument X both end in CHFX, which only costs lookups because Equals decides.
            return (RequestedCollectionDate.ToString("yyyyMMdd") + Currency + LocalInstrument).GetHashCode();
        }
    }
}
