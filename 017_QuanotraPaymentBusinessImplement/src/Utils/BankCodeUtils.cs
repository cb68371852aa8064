/*
 * Validates a clearing number by pattern only, with no check digit; Generate trims the input and
 * returns it only when it then validates.
 */
using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// Swiss bank clearing number (IID): 3 to 5 digits.
    /// </summary>
    internal sealed class BankCodeUtils : FinanceUtils
    {
        private static readonly Regex Format = new Regex(@"^[0-9]{3,5}$");

        public override bool IsValid(string number)
        {
            return number != null && Format.IsMatch(number);
        }

        public override string Generate(string number)
        {
            // Trimming turns " 230 " into "230"; inner spaces still fail.
            var code = number?.Trim();
            return this.IsValid(code) ? code : null;
        }
    }
}
