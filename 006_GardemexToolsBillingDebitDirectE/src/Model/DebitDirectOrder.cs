/*
 * Immutable input to FileGenerator, combining a GUID, the charges account, the charges type, the
 * creditor and the transactions to collect.
 */
using System;
using System.Collections.Generic;

namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class DebitDirectOrder
    {
        public Guid Identification { get;  }
        public string ChargesAccountId { get;  }
        public ChargesType ChargesType { get;  }
        public Party Creditor { get;  }
        /// <summary>
        /// Kept as given, with no copy made; FileGenerator enumerates it more than once, so a lazy
        /// sequence is re-evaluated each time.
        /// </summary>
        public IEnumerable<AtomicDebitDirect> Transactions { get;  }

        public DebitDirectOrder(Guid identification, string chargesAccountId, ChargesType chargesType, Party creditor, IEnumerable<AtomicDebitDirect> transactions)
        {
            Identification = identification;
            ChargesAccountId = chargesAccountId;
            ChargesType = chargesType;
            Creditor = creditor;
            Transactions = transactions;
        }
    }
}
