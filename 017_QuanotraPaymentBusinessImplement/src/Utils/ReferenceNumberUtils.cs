using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// ISR reference number: up to 27 digits, spaces ignored, the last one the recursive modulo 10
    /// check digit of the others.
    /// </summary>
    internal sealed class ReferenceNumberUtils : FinanceUtils
    {
        private static readonly Regex Format = new Regex(@"^[0-9]{2,27}$");

        public override bool IsValid(string number)
        {
            var reference = Compact(number);
            return reference != null
                && Format.IsMatch(reference)
                && new ChecksumUtils().ChecksumModulo10(reference.Substring(0, reference.Length - 1))
                    == reference[reference.Length - 1] - '0';
        }

        /// <summary>
        /// The 27-digit reference of up to 26 digits: padded with zeros, check digit appended.
        /// </summary>
        public override string Generate(string number)
        {
            var reference = Compact(number);
            if (reference == null || !Regex.IsMatch(reference, @"^[0-9]{1,26}$"))
            {
                return null;
            }

            reference = reference.PadLeft(26, '0');
            return reference + new ChecksumUtils().ChecksumModulo10(reference);
        }
    }
}
