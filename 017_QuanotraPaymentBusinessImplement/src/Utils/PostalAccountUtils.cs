using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// Postal account, written "NN-NNNNNN-C" or as 9 digits, C being the recursive modulo 10 check
    /// digit of the 8 digits before it.
    /// </summary>
    internal sealed class PostalAccountUtils : FinanceUtils
    {
        private static readonly Regex Format = new Regex(@"^(?:([0-9]{2})-([0-9]{1,6})-([0-9])|([0-9]{2})([0-9]{6})([0-9]))$");

        public override bool IsValid(string number)
        {
            return this.Generate(number) != null;
        }

        /// <summary>
        /// The 9-digit form, for example "01-162-8" gives "010001628".
        /// </summary>
        public override string Generate(string number)
        {
            var match = number == null ? Match.Empty : Format.Match(number.Trim());
            if (!match.Success)
            {
                return null;
            }

            var first = match.Groups[1].Success ? 1 : 4;
            var digits = match.Groups[first].Value + match.Groups[first + 1].Value.PadLeft(6, '0');
            var check = match.Groups[first + 2].Value;

            return new ChecksumUtils().ChecksumModulo10(digits).ToString() == check ? digits + check : null;
        }
    }
}
