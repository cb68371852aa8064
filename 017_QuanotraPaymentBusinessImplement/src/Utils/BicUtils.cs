/*
 * Validates a BIC by pattern alone; Generate trims and upper-cases the input, then returns it only
 * when it has eight or eleven valid characters.
 */
using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// BIC (ISO 9362): bank and country letters, location, optional branch.
    /// </summary>
    internal sealed class BicUtils : FinanceUtils
    {
        private static readonly Regex Format = new Regex(@"^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$");

        public override bool IsValid(string number)
        {
            return number != null && Format.IsMatch(number);
        }

        public override string Generate(string number)
        {
            // For example " abcdch22 " gives "ABCDCH22".
            var bic = number?.Trim().ToUpperInvariant();
            return this.IsValid(bic) ? bic : null;
        }
    }
}
