/*
 * Contract that checks a number string for validity and generates a string from a given number.
 */
namespace Quanotra.Payment.Business.Utils
{
    public interface IFinanceUtils
    {
        bool IsValid(string number);
        string Generate(string number);
    }
}
