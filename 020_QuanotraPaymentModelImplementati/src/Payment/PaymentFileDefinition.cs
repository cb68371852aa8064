/*
 * Pairs an identification with a dictionary mapping strings to string sequences.
 */
using Quanotra.Payment.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class PaymentFileDefinition : IPaymentFileDefinition {
        public PaymentFileDefinition(string identification, Dictionary<string, IEnumerable<string>> orders) {
            this.Identification = identification;
            // The same dictionary instance is kept, not copied, so later changes by the caller
            // show through Orders.
            this.Orders = orders;
        }

        public string Identification { get; }
        public Dictionary<string, IEnumerable<string>> Orders { get; }
    }
}
