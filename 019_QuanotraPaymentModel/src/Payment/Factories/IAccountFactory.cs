/*
 * Builds an IAccount from exactly one of its three identifying strings.
 */
namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IAccountFactory
    {
        IAccount CreateFromIban(string iban);

        IAccount CreateFromCodeline(string codeline);

        IAccount CreateFromNumber(string number);
    }
}
