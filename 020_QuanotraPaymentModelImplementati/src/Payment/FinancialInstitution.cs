/*
 * Describes a financial institution as read-only values; the With methods return changed copies
 * and leave the current object as it was.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class FinancialInstitution : IFinancialInstitution {
        public FinancialInstitution(string name = null, IAddress address = null, string bic = null, string bankCodeType = null, string bankCode = null, IAccount postalAccount = null) {
            this.Name = name;
            this.Address = address;
            this.Bic = bic;
            this.BankCodeType = bankCodeType;
            this.BankCode = bankCode;
            this.PostalAccount = postalAccount;
        }

        /// <summary>
        /// For example, WithPostalCode("x") gives PostalAccount.Number "x" with Iban and Codeline
        /// null, so any earlier postal account is replaced.
        /// </summary>
        public IFinancialInstitution WithPostalCode(string number) {
            return new FinancialInstitution(this.Name, this.Address, this.Bic, this.BankCodeType, this.BankCode, new Account(null, null, number));
        }

        /// <summary>
        /// Copies every other value and replaces only Bic.
        /// </summary>
        public IFinancialInstitution WithBic(string bic) {
            return new FinancialInstitution(this.Name, this.Address, bic, this.BankCodeType, this.BankCode, this.PostalAccount);
        }

        public string Name { get; }
        public IAddress Address { get; }
        public string Bic { get; }
        public string BankCodeType { get; }
        public string BankCode { get; }
        public IAccount PostalAccount { get; }
    }
}
