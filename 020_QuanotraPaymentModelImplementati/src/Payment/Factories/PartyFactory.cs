/*
 * Creates a Party from a name, address, account and financial institution, passing each through
 * unchanged in constructor order; nothing is checked here.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class PartyFactory : IPartyFactory
    {
        public IParty Create(string name, IAddress address, IAccount account, IFinancialInstitution financialInstitution)
        {
            return new Party(name, address, account, financialInstitution);
        }
    }
}
