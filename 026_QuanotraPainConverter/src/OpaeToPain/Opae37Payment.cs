/*
 * Turns one OPAE type 37 record into an international credit transfer for the pain generator.
 * GetPayment reads the beneficiary, account, bank, charges and amount from the record part, and
 * the debtor account from the shared header. It converts each through the Builder helpers and
 * builds an InternationalPayment with the base class's end-to-end id, execution date and purpose.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System;
    using System.Linq;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.CreditTransfer;
    using Quanotra.Pain.Generator.Tools;

    using Converter = Quanotra.Pain.Converter.Tools.Converter;
    using InternationalFinancialInstitution = Quanotra.Pain.Generator.CreditTransfer.InternationalFinancialInstitution;
    using PaymentBuilder = Quanotra.Pain.Converter.Tools.Builder;

    internal sealed class Opae37Payment : OpaePayment
    {
        private readonly Opae37Part opae37Part;

        public Opae37Payment(OpaeHeaderPart header, Opae37Part opae37Part, bool isGardemexSalary)
            : base(header, isGardemexSalary)
        {
            opae37Part.ThrowIfNull("opae37Part");
            this.opae37Part = opae37Part;
        }

        private Opae37Part Opae37Part
        {
            get
            {
                return this.opae37Part;
            }
        }

        /// <summary>
        /// The getters run in argument order inside the try, so the first malformed field stops the
        /// build and its exception reaches the catch.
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

                var payment = new InternationalPayment(
                    debtor,
                    creditor,
                    account,
                    financialInstitution,
                    this.GetChargeBearer(),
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
        /// As with the other record types, the name comes from this record and the postal account
        /// from the header fields of the same line.
        /// </summary>
        private Debtor GetDebtor()
        {
            var name = this.Opae37Part.OrderingPartyName;
            var postalAccount = this.Header.OrderingPartyAccountNumber;
            var debtor = PaymentBuilder.GetPostalDebtor(name, postalAccount);
            return debtor;
        }

        /// <summary>
        /// The country code is taken from the record and is also used for the beneficiary bank when
        /// that bank is identified by address.
        /// </summary>
        private Creditor GetCreditor()
        {
            var name = this.Opae37Part.BeneficiaryName;
            var postCode = this.Opae37Part.BeneficiaryPostCode;
            var townName = this.Opae37Part.BeneficiaryTownName;
            var countryCode = this.Opae37Part.BeneficiaryCountry;
            var creditor = PaymentBuilder.GetCreditor(name, postCode, townName, countryCode);
            return creditor;
        }

        private InternationalAccount GetCreditorAccount()
        {
            var number = this.Opae37Part.BeneficiaryAccountNumber;
            var account = PaymentBuilder.GetInternationalAccount(number);
            return account;
        }

        /// <summary>
        /// A non-blank SWIFT field alone identifies the bank, and the name and address fields are
        /// then ignored. When it is blank, the bank's name, post code and town are combined with
        /// the beneficiary's country, since the record holds no separate bank country.
        /// </summary>
        private InternationalFinancialInstitution GetCreditorFinancialInstitution()
        {
            // swift/bic, otherwise bankname/postcode/townname
            var swift = this.Opae37Part.BeneficiaryFinancialInstitutionSwift;
            if (!Converter.IsNullOrWhiteSpace(swift))
            {
                return PaymentBuilder.GetInternationalFinancialInstitution(swift);
            }

            var name = this.Opae37Part.BeneficiaryFinancialInstitutionName;
            var postCode = this.Opae37Part.BeneficiaryFinancialInstitutionPostCode;
            var townName = this.Opae37Part.BeneficiaryFinancialInstitutionTownName;
            var countryCode = this.Opae37Part.BeneficiaryCountry;
            return PaymentBuilder.GetInternationalFinancialInstitution(name, postCode, townName, countryCode);
        }

        private Communication GetCommunication()
        {
            var lines = this.Opae37Part.CommunicationLines.ToList();
            var communication = PaymentBuilder.GetCommunication(lines);
            return communication;
        }

        /// <summary>
        /// Maps the trimmed charges field: OUR puts all fees on the debtor, BEN puts them on the
        /// creditor, and anything else, including a blank field, falls back to shared charges.
        /// </summary>
        private RestrictedChargeBearer GetChargeBearer()
        {
            var charges = this.Opae37Part.Charges;
            switch (charges)
            {
                case "OUR":
                    return RestrictedChargeBearer.DEBT;
                case "BEN":
                    return RestrictedChargeBearer.CRED;
                default:
                    return RestrictedChargeBearer.SHAR;
            }
        }

        /// <summary>
        /// Uses the generic Amount builder rather than the franc or euro helpers of types 27 and
        /// 28, passing the record's currency code on.
        /// </summary>
        private Amount GetAmount()
        {
            var amount = this.Opae37Part.Amount;
            var currency = this.Opae37Part.Currency;
            return PaymentBuilder.GetAmount(amount, currency);
        }
    }
}
