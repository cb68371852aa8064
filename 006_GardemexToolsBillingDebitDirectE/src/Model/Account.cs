/*
 * Immutable bank account of a party, holding an IBAN and an account number.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class Account
    {
        public string Iban { get; }

        public string Number { get; }

        public Account(string iban, string number)
        {
            Iban = iban;
            Number = number;
        }
    }
}
