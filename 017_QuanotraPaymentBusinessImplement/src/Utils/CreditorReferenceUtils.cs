using System.Globalization;
using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    /// <summary>
    /// Creditor reference (ISO 11649): "RF", two check digits and up to 21 letters or digits, mod 97
    /// of the rearranged reference equal to 1.
    /// </summary>
    internal sealed class CreditorReferenceUtils : FinanceUtils
    {
        private static readonly Regex Format = new Regex(@"^RF[0-9]{2}[A-Z0-9]{1,21}$");

        public override bool IsValid(string number)
        {
            var reference = Compact(number);
            return reference != null
                && Format.IsMatch(reference)
                && Modulo97(reference.Substring(4) + reference.Substring(0, 4)) == 1;
        }

        /// <summary>
        /// The reference "RFxx" + number for a number of up to 21 letters or digits.
        /// </summary>
        public override string Generate(string number)
        {
            var body = Compact(number);
            if (body == null || !Regex.IsMatch(body, @"^[A-Z0-9]{1,21}$"))
            {
                return null;
            }

            var check = 98 - Modulo97(body + "RF00");
            return "RF" + check.ToString("00", CultureInfo.InvariantCulture) + body;
        }
    }
}
