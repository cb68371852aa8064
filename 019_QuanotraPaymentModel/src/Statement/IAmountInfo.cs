/*
 * Holds a booked amount together with optional original-currency details.
 */
namespace Quanotra.Payment.Model.Statement
{
    public interface IAmountInfo
    {
        decimal Amount { get; }

        string Currency { get; }

        decimal? OriginalAmount { get; }

        string OriginalCurrency { get; }

        decimal? ExchangeRate { get; }
    }
}
