/*
 * Holds an account's IBAN, code line and number as read-only values; every constructor argument is
 * optional and defaults to null.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class Account : IAccount {
        public Account(string iban = null, string codeLine = null, string number = null) {
            this.Iban = iban;
            this.Codeline = codeLine;
            this.Number = number;
        }

        public string Iban { get; }

        public string Codeline { get; }

        public string Number { get; }
    }
}
