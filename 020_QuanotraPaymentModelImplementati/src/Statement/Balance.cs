/*
 * Holds a balance as an optional opening amount, an optional closing amount and a currency string.
 */
using Quanotra.Payment.Model.Statement;

namespace Quanotra.Payment.Model.Implementation.Statement {
    internal class Balance : IBalance {
        public Balance(decimal? openingAmount, decimal? closingAmount, string currency) {
            this.OpeningAmount = openingAmount;
            this.ClosingAmount = closingAmount;
            this.Currency = currency;
        }

        public decimal? OpeningAmount { get; }
        public decimal? ClosingAmount { get; }
        public string Currency { get; }
    }
}
