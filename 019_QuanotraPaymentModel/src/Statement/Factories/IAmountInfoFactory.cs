/*
 * Builds IAmountInfo where only amount and currency are required.
 */
namespace Quanotra.Payment.Model.Statement.Factories
{
    public interface IAmountInfoFactory
    {
        /// <summary>
        /// The original amount, original currency and exchange rate default to null when omitted.
        /// </summary>
        IAmountInfo Create(
            decimal amount,
            string currency,
            decimal? originalAmount = null,
            string originalCurrency = null,
            decimal? exchangeRate = null
        );
    }
}
