/*
 * Creates FinancialInstitution objects from a BIC, from a bank code with its type, from a name
 * with an address, or from name, address and bank code together. Each method names only the
 * arguments it sets and leaves the rest to the constructor's optional parameters, so a BIC-built
 * institution has no name or bank code supplied.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class FinancialInstitutionFactory : IFinancialInstitutionFactory
    {
        public IFinancialInstitution CreateFromBic(string bic)
        {
            return new FinancialInstitution(bic: bic);
        }

        public IFinancialInstitution CreateFromBankCode(string bankCodeType, string bankCode)
        {
            return new FinancialInstitution(bankCodeType: bankCodeType, bankCode: bankCode);
        }

        public IFinancialInstitution CreateFromGeneralities(string name, IAddress address)
        {
            return new FinancialInstitution(name: name, address: address);
        }

        public IFinancialInstitution CreateFromAll(string name, IAddress address, string bankCodeType, string bankCode)
        {
            return new FinancialInstitution(name: name, address: address, bankCodeType: bankCodeType, bankCode: bankCode);
        }
    }
}
