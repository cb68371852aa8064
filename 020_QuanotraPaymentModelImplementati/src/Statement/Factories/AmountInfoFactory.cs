/*
 * Builds AmountInfo objects; every argument, including the three that default to null, goes
 * straight to the AmountInfo constructor.
 */
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;

namespace Quanotra.Payment.Model.Implementation.Statement.Factories {
    internal class AmountInfoFactory : IAmountInfoFactory {
        public IAmountInfo Create(decimal amount, string currency, decimal? originalAmount = null, string originalCurrency = null, decimal? exchangeRate = null) {
            return new AmountInfo(amount, currency, originalAmount, originalCurrency, exchangeRate);
        }
    }
}
