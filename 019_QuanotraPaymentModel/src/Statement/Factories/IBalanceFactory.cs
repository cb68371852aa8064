/*
 * Builds IBalance with one currency shared by both amounts.
 */
namespace Quanotra.Payment.Model.Statement.Factories
{
    public interface IBalanceFactory
    {
        IBalance Create(decimal? openingAmount, decimal? closingAmount, string currency);
    }
}
