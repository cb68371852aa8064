/*
 * Immutable bank details: name, address, BIC, bank code with its type, and a BVR number.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class FinancialInstitution
    {
        public string Name { get; }
        public Address Address { get; }
        public string Bic { get; }
        public string BankCodeType { get; }
        public string BankCode { get; }
        public string BvrNumber { get; }

        public FinancialInstitution(string name, Address address, string bic, string bankCodeType, string bankCode, string bvrNumber)
        {
            Name = name;
            Address = address;
            Bic = bic;
            BankCodeType = bankCodeType;
            BankCode = bankCode;
            BvrNumber = bvrNumber;
        }
    }
}
