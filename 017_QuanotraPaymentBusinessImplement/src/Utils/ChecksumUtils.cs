using Quanotra.Payment.Business.Utils;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// Recursive modulo 10 check digit of ISR references and postal accounts.
    /// </summary>
    internal sealed class ChecksumUtils : IChecksumUtils
    {
        private static readonly int[] Table = { 0, 9, 4, 6, 8, 2, 7, 1, 3, 5 };

        public int ChecksumModulo10(string number)
        {
            var carry = 0;
            foreach (var c in number)
            {
                carry = Table[(carry + c - '0') % 10];
            }
            return (10 - carry) % 10;
        }
    }
}
