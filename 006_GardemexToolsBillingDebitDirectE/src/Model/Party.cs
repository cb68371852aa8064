/*
 * Immutable party, such as the creditor or a debtor, with name, address, account and bank.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class Party
    {
        public string Name { get; }
        public Address Address { get; }
        public Account Account { get; }
        public FinancialInstitution FinancialInstitution { get; }

        public Party(string name, Address address, Account account, FinancialInstitution financialInstitution)
        {
            Name = name;
            Address = address;
            Account = account;
            FinancialInstitution = financialInstitution;
        }
    }
}
