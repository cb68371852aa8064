/*
 * Converts one Dta836Part, with the header, into one of three Payment kinds according to the
 * beneficiary IBAN and currency. GetPayment asks IsDomesticPayment whether the IBAN starts with CH
 * or LI, then IsSwissFrancOrEuroPayment chooses between the domestic CHF/EUR and domestic
 * foreign-currency builders; every other IBAN takes the international builder. Each builder
 * combines the shared debtor, creditor, IBAN account and communication helpers with an institution
 * and amount type specific to its kind, plus a charge bearer except on the domestic CHF/EUR path.
 * Unlike the 826 and 827 payments, the execution date comes from the part rather than the header.
 */
using System;
using System.Linq;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{
    internal sealed class Dta836Payment
        : DtaPayment
    {
        public Dta836Payment(DtaHeaderPart dtaHeaderPart, Dta836Part dta836Part)
            : base(dtaHeaderPart)
        {
            ExceptionThrower.ThrowIfNull(dta836Part, nameof(dta836Part));

            this.dta836Part = dta836Part;
        }

        public Dta836Part Dta836Part => this.dta836Part;

        /// <summary>
        /// Example: an IBAN starting with LI and currency EUR yields a DomesticPayment, while an
        /// IBAN starting with DE and currency CHF yields an InternationalPayment, because the
        /// currency is only consulted for CH and LI IBANs.
        /// </summary>
        public override Payment GetPayment()
        {
            try
            {
                if (this.IsDomesticPayment())
                {
                    return this.GetDomesticPayment();
                }
                else
                {
                    return this.GetForeignPayment();
                }
            }
            catch (Exception exception)
            {
                // The error is reported in stages: if the amount cannot be read, the original
                // exception object is rethrown; if the IBAN account cannot be built, the wrapper
                // names only the amount; otherwise it names both IBAN and amount. In both wrappers
                // the original exception is the inner exception.
                var amount = 0.0m;
                var iban = "";

                try
                {
                    amount = this.GetAmount().Value.Value;
                }
                catch (Exception)
                {
                    throw exception;
                }

                try
                {
                    iban = this.GetCreditorAccount().Iban.Value;
                }
                catch (Exception)
                {
                    throw new Exception(string.Format($"Error in payment  amount {amount}"), exception);
                }

                throw new Exception(string.Format($"Error in payment for {iban} with amount {amount}"), exception);
            }
        }

        /// <summary>
        /// The prefix test is ordinal and case-sensitive, so a lowercase prefix counts as foreign;
        /// only the first two characters decide.
        /// </summary>
        private bool IsDomesticPayment()
        {
            var iban = this.Dta836Part.BeneficiaryIban;
            return iban.StartsWith("CH", StringComparison.Ordinal)
                || iban.StartsWith("LI", StringComparison.Ordinal);
        }

        private Payment GetDomesticPayment()
        {
            if (this.IsSwissFrancOrEuroPayment())
            {
                return this.GetDomesticPaymentChfOrEuro();
            }
            else
            {
                return this.GetDomesticForeignCurrencyPayment();
            }
        }

        /// <summary>
        /// Exact, case-sensitive match; any other code, including "chf", takes the foreign-currency
        /// path.
        /// </summary>
        private bool IsSwissFrancOrEuroPayment()
        {
            var currency = this.Dta836Part.PaymentAmountCurrency;
            return currency == "CHF"
                || currency == "EUR";
        }

        /// <summary>
        /// No charge bearer on this path; the IBAN account is converted to DomesticAccount, and any
        /// failure of that conversion goes to GetPayment's handler.
        /// </summary>
        private DomesticPayment GetDomesticPaymentChfOrEuro()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var account = (DomesticAccount)this.GetCreditorAccount();
            var financialInstitution = this.GetCreditorDomesticFinancialInstitution();
            var communication = this.GetCommunication();

            return new DomesticPayment(
                debtor: debtor,
                creditor: creditor,
                creditorAccount: account,
                creditorFinancialInstitution: financialInstitution,
                amount: this.GetSwissFrancOrEuroAmount(),
                endToEndIdentification: this.GetEndToEndIdentification(),
                requestedExecutionDate: this.GetRequestedExecutionDate(),
                communication: communication,
                purpose: this.GetPaymentPurpose());
        }

        /// <summary>
        /// Differs from the CHF/EUR case in its institution, which may carry name and address, in
        /// the charge bearer read from Charges, and in using a ForeignAmount.
        /// </summary>
        private DomesticForeignCurrencyPayment GetDomesticForeignCurrencyPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var account = (DomesticAccount)this.GetCreditorAccount();
            var financialInstitution = this.GetCreditorDomesticForeignCurrencyFinancialInstitution();
            var communication = this.GetCommunication();
            return new DomesticForeignCurrencyPayment(
                debtor: debtor,
                creditor: creditor,
                creditorAccount: account,
                creditorFinancialInstitution: financialInstitution,
                chargeBearer: this.GetChargeBearer(),
                amount: this.GetForeignAmount(),
                endToEndIdentification: this.GetEndToEndIdentification(),
                requestedExecutionDate: this.GetRequestedExecutionDate(),
                communication: communication,
                purpose: this.GetPaymentPurpose());
        }

        /// <summary>
        /// Every IBAN without a CH or LI prefix lands here whatever the currency; the account is
        /// converted to InternationalAccount and the amount uses the generic Amount builder.
        /// </summary>
        private Payment GetForeignPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var account = (InternationalAccount)this.GetCreditorAccount();
            var financialInstitution = this.GetCreditorInternationalFinancialInstitution();
            var communication = this.GetCommunication();

            return new InternationalPayment(
                debtor: debtor,
                creditor: creditor,
                creditorAccount: account,
                creditorFinancialInstitution: financialInstitution,
                chargeBearer: this.GetChargeBearer(),
                amount: this.GetAmount(),
                endToEndIdentification: this.GetEndToEndIdentification(),
                requestedExecutionDate: this.GetRequestedExecutionDate(),
                communication: communication,
                purpose: this.GetPaymentPurpose());
        }

        private Debtor GetDebtor()
            => Builder.GetDebtor(
                this.Dta836Part.OrderingPartyAddress.First(),
                this.Dta836Part.AccountToBeDebited,
                this.DtaHeaderPart.OrderingPartyBankClearingNumber);

        /// <summary>
        /// The first Beneficiary line is the name and the rest the address; First throws on an
        /// empty sequence.
        /// </summary>
        private Creditor GetCreditor()
        {
            var address = this.Dta836Part.Beneficiary.ToList();
            var name = address.First();
            var line = address.Skip(1);
            return Builder.GetCreditor(name, line);
        }

        private IbanAccount GetCreditorAccount()
            => Builder.GetIbanAccount(this.Dta836Part.BeneficiaryIban);

        /// <summary>
        /// Type A takes the first institution line as a BIC; type D ignores the institution lines
        /// and derives a bank code from the IBAN. Any other type throws NotImplementedException,
        /// which GetPayment wraps.
        /// </summary>
        private DomesticFinancialInstitution GetCreditorDomesticFinancialInstitution()
        {
            switch (this.Dta836Part.BeneficiaryInstitutionType)
            {
                case "A":
                    return Builder.GetDomesticFinancialInstitutionBic(
                        this.Dta836Part.BeneficiaryInstitution.First());

                case "D":
                    // Take the bank code from the IBAN.
                    return Builder.GetDomesticFinancialInstitutionBankCode(
                        Builder.GetBankCodeFromIban(this.Dta836Part.BeneficiaryIban));

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Type D here passes the IBAN bank code together with the institution's name and address
        /// lines, whereas the CHF/EUR variant uses the bank code alone.
        /// </summary>
        private DomesticForeignCurrencyFinancialInstitution GetCreditorDomesticForeignCurrencyFinancialInstitution()
        {
            var type = this.Dta836Part.BeneficiaryInstitutionType;
            switch (type)
            {
                case "A":
                    return Builder.GetDomesticForeignCurrencyFinancialInstitution(
                        this.Dta836Part.BeneficiaryInstitution.First());

                case "D":
                    var bankCode = Builder.GetBankCodeFromIban(this.Dta836Part.BeneficiaryIban);
                    var institution = this.Dta836Part.BeneficiaryInstitution.ToList();
                    var name = institution.First();
                    var line = institution.Skip(1);
                    return Builder.GetDomesticForeignCurrencyFinancialInstitution(
                        bankCode, name, line);

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// For type A, Single requires exactly one institution line and throws on none or several;
        /// type D passes only name and address, with no bank code.
        /// </summary>
        private InternationalFinancialInstitution GetCreditorInternationalFinancialInstitution()
        {
            var type = this.Dta836Part.BeneficiaryInstitutionType;
            switch (type)
            {
                case "A":
                    return Builder.GetInternationalFinancialInstitution(
                        this.Dta836Part.BeneficiaryInstitution.Single());

                case "D":
                    var institution = this.Dta836Part.BeneficiaryInstitution.ToList();
                    var name = institution.First();
                    var line = institution.Skip(1);
                    return Builder.GetInternationalFinancialInstitution(
                        name, line);

                default:
                    throw new NotImplementedException();
            }
        }

        private Communication GetCommunication()
            => Builder.GetCommunication(
                this.Dta836Part.Purpose.ToList());

        /// <summary>
        /// Maps the Charges code 0 to OurAccount, 1 to SenderAccount and 2 to CreditorAccount; any
        /// other value throws.
        /// </summary>
        private RestrictedChargeBearer GetChargeBearer()
        {
            switch (this.Dta836Part.Charges)
            {
                case "0":
                    return RestrictedChargeBearer.OurAccount;

                case "1":
                    return RestrictedChargeBearer.SenderAccount;

                case "2":
                    return RestrictedChargeBearer.CreditorAccount;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each payment kind takes its own amount type, so three amount builders exist; this one
        /// serves only the domestic CHF/EUR path.
        /// </summary>
        private SwissFrancOrEuroAmount GetSwissFrancOrEuroAmount()
            => Builder.GetSwissFrancOrEuroAmount(
                this.Dta836Part.PaymentAmountValue, this.Dta836Part.PaymentAmountCurrency);

        /// <summary>
        /// Used only for CH or LI IBANs with a currency other than CHF or EUR.
        /// </summary>
        private ForeignAmount GetForeignAmount()
            => Builder.GetForeignAmount(
                this.Dta836Part.PaymentAmountValue, this.Dta836Part.PaymentAmountCurrency);

        /// <summary>
        /// Used by the international path and by GetPayment's error message on every path.
        /// </summary>
        private Amount GetAmount()
            => Builder.GetAmount(
                this.Dta836Part.PaymentAmountValue, this.Dta836Part.PaymentAmountCurrency);

        /// <summary>
        /// The part's own PaymentAmountDate is used, not the header's requested processing date.
        /// </summary>
        private Date GetRequestedExecutionDate()
            => Builder.GetRequestedExecutionDate(this.Dta836Part.PaymentAmountDate);

        private readonly Dta836Part dta836Part;
    }
}
