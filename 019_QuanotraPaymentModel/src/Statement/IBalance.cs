/*
 * Holds nullable opening and closing amounts in one currency.
 */
namespace Quanotra.Payment.Model.Statement
{
    public interface IBalance
    {
        decimal? OpeningAmount { get; }

        decimal? ClosingAmount { get; }

        string Currency { get; }
    }
}
