/*
 * Holds a booked amount and its currency, plus an optional original amount, original currency and
 * exchange rate.
 */
using Quanotra.Payment.Model.Statement;

namespace Quanotra.Payment.Model.Implementation.Statement {
    internal class AmountInfo : IAmountInfo {
        /// <summary>
        /// Amount is a non-nullable decimal; the other three default to null and are not checked
        /// against it.
        /// </summary>
        public AmountInfo(decimal amount, string currency, decimal? originalAmount = null, string originalCurrency = null, decimal? exchangeRate = null) {
            this.Amount = amount;
            this.Currency = currency;
            this.OriginalAmount = originalAmount;
            this.OriginalCurrency = originalCurrency;
            this.ExchangeRate = exchangeRate;
        }

        public decimal Amount { get; }
        public string Currency { get; }
        public decimal? OriginalAmount { get; }
        public string OriginalCurrency { get; }
        public decimal? ExchangeRate { get; }
    }
}
