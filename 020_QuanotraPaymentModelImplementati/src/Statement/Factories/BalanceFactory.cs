/*
 * Builds Balance objects by passing the opening amount, closing amount and currency straight to
 * the Balance constructor.
 */
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;

namespace Quanotra.Payment.Model.Implementation.Statement.Factories {
    internal class BalanceFactory : IBalanceFactory {
        public IBalance Create(decimal? openingAmount, decimal? closingAmount, string currency) {
            return new Balance(openingAmount, closingAmount, currency);
        }
    }
}
