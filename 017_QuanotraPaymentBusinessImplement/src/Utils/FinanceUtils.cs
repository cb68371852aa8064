using Quanotra.Payment.Business.Utils;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// Base of the number checkers; Generate gives null for a number that cannot be made valid.
    /// </summary>
    internal abstract class FinanceUtils : IFinanceUtils
    {
        public abstract bool IsValid(string number);

        public abstract string Generate(string number);

        /// <summary>
        /// The number without spaces, in upper case; null stays null.
        /// </summary>
        protected static string Compact(string number)
        {
            return number?.Replace(" ", string.Empty).ToUpperInvariant();
        }

        /// <summary>
        /// ISO 7064 mod 97 of an alphanumeric text, letters counting A = 10 to Z = 35.
        /// </summary>
        protected static int Modulo97(string text)
        {
            var remainder = 0;
            foreach (var c in text)
            {
                remainder = char.IsDigit(c)
                    ? (remainder * 10 + (c - '0')) % 97
                    : (remainder * 100 + (c - 'A' + 10)) % 97;
            }
            return remainder;
        }
    }
}
