/*
 * Links a name to an address, an account and a financial institution; the four values are stored
 * as passed, and any of them may be null.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class Party : IParty {
        public Party(string name, IAddress address, IAccount account, IFinancialInstitution financialInstitution) {
            this.Name = name;
            this.Address = address;
            this.Account = account;
            this.FinancialInstitution = financialInstitution;
        }

        public string Name { get; }

        public IAddress Address { get; }

        public IAccount Account { get; }

        public IFinancialInstitution FinancialInstitution { get; }
    }
}
