/*
 * Combines a name with an address, account and institution made by the related factories.
 */
namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IPartyFactory
    {
        IParty Create(string name, IAddress address, IAccount account, IFinancialInstitution financialInstitution);
    }
}
