/*
 * Immutable single debit of one debtor, carrying the amount, currency, remittance details,
 * collection date and local instrument.
 */
using System;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class AtomicDebitDirect
    {
        public string Identification { get;  }
        public Party Debtor { get;  }
        /// <summary>
        /// Nullable; null amounts are skipped when the header's control sum is computed.
        /// </summary>
        public decimal? Amount { get;  }
        public string Currency { get;  }
        /// <summary>
        /// Together with Currency and LocalInstrument, this forms the PaymentInfoKey that
        /// FileGenerator groups transactions by.
        /// </summary>
        public DateTime RequestedCollectionDate { get;  }
        public string LocalInstrument { get; }
        public RemittanceInformation RemittanceInformation { get; }

        public AtomicDebitDirect(string identification, Party debtor, decimal? amount, string currency, RemittanceInformation remittanceInformation, DateTime requestedCollectionDate, string localInstrument)
        {
            Identification = identification;
            Debtor = debtor;
            Amount = amount;
            Currency = currency;
            RemittanceInformation = remittanceInformation;
            RequestedCollectionDate = requestedCollectionDate;
            LocalInstrument = localInstrument;
        }
    }
}
