/*
 * Offers three ways to create an Account. Each passes a single named argument (IBAN, code line or
 * number) and leaves the constructor's other optional parameters unset.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class AccountFactory : IAccountFactory
    {
        public IAccount CreateFromIban(string iban)
        {
            return new Account(iban: iban);
        }

        public IAccount CreateFromCodeline(string codeline)
        {
            return new Account(codeLine: codeline);
        }

        public IAccount CreateFromNumber(string number)
        {
            return new Account(number: number);
        }
    }
}
