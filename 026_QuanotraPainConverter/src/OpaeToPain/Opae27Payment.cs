/*
 * Turns one OPAE type 27 record into a domestic credit transfer for the pain generator. GetPayment
 * calls the private getters, and each one reads raw fields from the record part or the shared
 * header and converts them through the Builder helpers. The results go to the DomesticPayment
 * constructor together with the end-to-end id, execution date and purpose supplied by the base
 * class. The record part is fixed at construction and only read afterwards.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.CreditTransfer;
    using Quanotra.Pain.Generator.Tools;

    using Converter = Quanotra.Pain.Converter.Tools.Converter;
    using PaymentBuilder = Quanotra.Pain.Converter.Tools.Builder;

    internal sealed class Opae27Payment : OpaePayment
    {
        private readonly Opae27Part opae27Part;

        /// <summary>
        /// A null record part throws here; the base constructor checks and keeps the header and the
        /// salary flag.
        /// </summary>
        public Opae27Payment(OpaeHeaderPart header, Opae27Part opae27Part, bool isGardemexSalary)
            : base(header, isGardemexSalary)
        {
            opae27Part.ThrowIfNull("opae27Part");
            this.opae27Part = opae27Part;
        }

        private Opae27Part Opae27Part
        {
            get
            {
                return this.opae27Part;
            }
        }

        /// <summary>
        /// Every getter runs inside the try, so a malformed field, or a failing Builder conversion,
        /// surfaces from this call rather than from the constructor.
        /// </summary>
        public override Payment GetPayment()
        {
            try
            {
                var debtor = this.GetDebtor();
                var creditor = this.GetCreditor();
                var account = this.GetCreditorAccount();
                var financialInstitution = this.GetCreditorFinancialInstitution();
                var communication = this.GetCommunication();
                var payment = new DomesticPayment(
                    debtor,
                    creditor,
                    account,
                    financialInstitution,
                    this.GetAmount(),
                    this.GetEndToEndIdentification(),
                    this.GetRequestedExecutionDate(),
                    communication,
                    this.GetPaymentPurpose());
                return payment;
            }
            catch (Exception e)
            {
                try
                {
                    var amount = this.GetAmount().Value.Value;
                    throw new Exception(string.Format("Error in payment  amount {0}", amount), e);
                }
                catch (Exception)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// The debtor name comes from this record, but the postal account comes from the header
        /// fields that OpaeHeaderPart reads off the same line.
        /// </summary>
        private Debtor GetDebtor()
        {
            var name = this.Opae27Part.OrderingPartyName;
            var postalAccount = this.Header.OrderingPartyAccountNumber;
            var debtor = PaymentBuilder.GetPostalDebtor(name, postalAccount);
            return debtor;
        }

        private Creditor GetCreditor()
        {
            var name = this.Opae27Part.BeneficiaryName;
            var postCode = this.Opae27Part.BeneficiaryPostCode;
            var townName = this.Opae27Part.BeneficiaryTownName;
            // The country is fixed for type 27 beneficiaries, while type 37 reads it from the
            // record.
            var countryCode = "CH";
            var creditor = PaymentBuilder.GetCreditor(name, postCode, townName, countryCode);
            return creditor;
        }

        private DomesticAccount GetCreditorAccount()
        {
            var number = this.Opae27Part.BeneficiaryAccountNumber;
            var account = PaymentBuilder.GetDomesticAccount(number);
            return account;
        }

        /// <summary>
        /// Takes the first rule that matches, in this order: a 07- or 08-prefixed numeric code,
        /// then a value of eight or more characters used as a BIC, then any other non-blank value
        /// used as a bank code as it stands, and last the bank code extracted from the beneficiary
        /// account when that account is an IBAN. If none applies, it throws a FormatException.
        /// </summary>
        private DomesticFinancialInstitution GetCreditorFinancialInstitution()
        {
            var number = this.Opae27Part.BeneficiaryFinancialInstitutionNumber;
            var iban = this.Opae27Part.BeneficiaryAccountNumber;

            var isBic = number.Length >= 8;

            // For "07353512", the prefix 07 and the last two digits 12 are dropped and the greedy
            // group captures "3535"; a match wins even when the value is eight characters long and
            // would also pass the BIC length test.
            var regex = new Regex("^0[78]([0-9]+)[0-9][0-9]$");
            var match = regex.Match(number);

            // National Bank Code (Institut), like 3535
            if (match.Success)
            {
                return PaymentBuilder.GetDomesticFinancialInstitutionBankCode(match.Groups[1].Value);
            }

            // Swift /Bic
            if (isBic)
            {
                return PaymentBuilder.GetDomesticFinancialInstitutionBic(number);
            }

            if (!Converter.IsNullOrWhiteSpace(number))
            {
                return PaymentBuilder.GetDomesticFinancialInstitutionBankCode(number);
            }
            
            // From Iban
            if (Quanotra.Pain.Generator.Tools.IbanChecker.IsIban(iban))
            {
                return PaymentBuilder.GetDomesticFinancialInstitutionBankCode(PaymentBuilder.GetBankCodeFromIban(iban));
            }

            throw new FormatException("Invalid financial institution number");
        }

        private Communication GetCommunication()
        {
            var lines = this.Opae27Part.CommunicationLines.ToList();
            var communication = PaymentBuilder.GetCommunication(lines);
            return communication;
        }

        /// <summary>
        /// The amount and currency come from the record, and the Builder helper pairs them into a
        /// Swiss franc or euro amount.
        /// </summary>
        private SwissFrancOrEuroAmount GetAmount()
        {
            var amount = this.Opae27Part.Amount;
            var currency = this.Opae27Part.Currency;
            var swissFrancOrEuroAmount = PaymentBuilder.GetSwissFrancOrEuroAmount(amount, currency);
            return swissFrancOrEuroAmount;
        }
    }
}
