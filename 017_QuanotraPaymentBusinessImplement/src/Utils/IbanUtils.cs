using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// IBAN (ISO 13616): country, two check digits and the account, mod 97 of the rearranged
    /// number equal to 1.
    /// </summary>
    internal sealed class IbanUtils : FinanceUtils
    {
        private static readonly Regex Format = new Regex(@"^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$");

        public override bool IsValid(string number)
        {
            var iban = Compact(number);
            return iban != null && Format.IsMatch(iban) && Modulo97(iban.Substring(4) + iban.Substring(0, 4)) == 1;
        }

        /// <summary>
        /// The electronic form: no spaces, upper case.
        /// </summary>
        public override string Generate(string number)
        {
            return this.IsValid(number) ? Compact(number) : null;
        }
    }
}
