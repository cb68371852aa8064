/*
 * Turns one parsed DTA type-830 record (the shared header plus its 830 part) into a
 * credit-transfer Payment. GetPayment picks a domestic or international payment from the
 * beneficiary institution flag of the 830 part. A domestic payment is then a euro or a
 * foreign-currency payment, depending on the currency code. Each branch builds debtor, creditor,
 * account, institution, communication and amount from fixed-position fields through the Builder
 * helpers, and takes the end-to-end identification and purpose from the base class. A failure
 * during conversion is rethrown with the amount in its message when the amount can still be read.
 */
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using System;
using System.Linq;
using CreditTransferBuilder = Quanotra.Pain.Converter.Tools.Builder;

namespace Quanotra.Pain.Converter.DtaToPain
{
    /// <summary>
    /// Payment for a DTA 830 record; the header comes through the base class and the 830 part is
    /// kept here.
    /// </summary>
    internal sealed class Dta830Payment : DtaPayment
    {
        private readonly Dta830Part dta830Part;

        public Dta830Payment(DtaHeaderPart dtaHeaderPart, Dta830Part dta830Part)
            : base(dtaHeaderPart)
        {
            // Both parts are required: a null 830 part is rejected here, and the base constructor
            // rejects a null header.
            Quanotra.Common.Support.Extensions.ExceptionThrower.ThrowIfNull(dta830Part, "dta830Part");
            this.dta830Part = dta830Part;
        }

        public Dta830Part Dta830Part
        {
            get
            {
                return this.dta830Part;
            }
        }

        /// <summary>
        /// Builds the whole payment in one pass; every field is read and converted at this point,
        /// so a parse error in any field surfaces from this call.
        /// </summary>
        public override Payment GetPayment()
        {
            try
            {
                if (this.IsDomesticPayment())
                {
                    return GetDomesticPayment();
                }
                else
                {
                    return GetInternationalPayment();
                }
            }
            catch (Exception e)
            {
                // On failure the amount is read again only to label the error; amountRead records
                // whether that second read also succeeded.
                bool amountRead = false;
                object amount = null;
                try
                {
                    // Goes through the same GetAmount conversion as the international branch, so a
                    // bad amount or currency fails here too and leaves amountRead false.
                    amount = this.GetAmount().Value.Value;
                    amountRead = true;
                }
                catch (Exception)
                {
                }

                if (!amountRead)
                {
                    // With no amount to report, the original exception e is rethrown as it was.
                    throw;
                }

                // Wraps the original exception as the inner exception, so its type and stack stay
                // reachable from the new one.
                throw new Exception(string.Format("Error in payment  amount {0}", amount), e);
            }
        }

        private bool IsDomesticPayment()
        {
            // Domestic versus international depends only on this flag of the 830 part, not on the
            // currency or the account number.
            return this.Dta830Part.IsDomesticFinancialInstitution;
        }

        private Payment GetDomesticPayment()
        {
            if (this.IsEuroPayment())
            {
                return this.GetDomesticEuroPayment();
            }
            else
            {
                return this.GetdomesticForeignCurrencyPayment();
            }
        }

        private bool IsEuroPayment()
        {
            // Exact, case-sensitive match: any other value, including a lower-case or padded code,
            // takes the foreign-currency branch.
            return this.Dta830Part.PaymentAmountCurrency == "EUR";
        }

        private DomesticPayment GetDomesticEuroPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var domesticAccount = this.GetCreditorDomesticAccount();
            var domesticFinancialInstitution = this.GetCreditorDomesticFinancialInstitution();
            var communication = this.GetCommunication();

            // The euro amount is cast to SwissFrancOrEuroAmount for this constructor. Unlike the
            // other two branches, no charge bearer is passed.
            return new DomesticPayment(
                debtor,
                creditor,
                domesticAccount,
                domesticFinancialInstitution,
                (SwissFrancOrEuroAmount)this.GetEuroAmount(),
                this.GetEndToEndIdentification(),
                this.GetRequestedExecutionDate(),
                communication,
                this.GetPaymentPurpose(),
                null);
        }

        private DomesticForeignCurrencyPayment GetdomesticForeignCurrencyPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var domesticAccount = this.GetCreditorDomesticAccount();
            var financialInstitution = this.GetCreditorDomesticForeignCurrencyFinancialInstitution();
            var communication = this.GetCommunication();

            // Same shape as the euro branch, but with a charge bearer, the foreign-currency
            // institution rules and a ForeignAmount.
            return new DomesticForeignCurrencyPayment(
                debtor,
                creditor,
                domesticAccount,
                financialInstitution,
                this.GetChargeBearer(),
                this.GetForeignAmount(),
                this.GetEndToEndIdentification(),
                this.GetRequestedExecutionDate(),
                communication,
                this.GetPaymentPurpose(),
                null);
        }

        private InternationalPayment GetInternationalPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var internationalAccount = this.GetCreditorInternationalAccount();
            var internationalFinancialInstitution = this.GetCreditorInternationalFinancialInstitution();
            var communication = this.GetCommunication();

            // International payments use the general Amount and the international account and
            // institution lookups, whatever the currency.
            return new InternationalPayment(
                debtor,
                creditor,
                internationalAccount,
                internationalFinancialInstitution,
                this.GetChargeBearer(),
                this.GetAmount(),
                this.GetEndToEndIdentification(),
                this.GetRequestedExecutionDate(),
                communication,
                this.GetPaymentPurpose(),
                null);
        }

        private Debtor GetDebtor()
        {
            // The first line of the ordering party address is the debtor name. An address block
            // with no non-blank line makes First throw. The clearing number comes from the header,
            // not from the 830 part.
            var name = this.Dta830Part.OrderingPartyAddress.First();
            var account = this.Dta830Part.AccountToBeDebited;
            var bankClearingNumber = this.DtaHeaderPart.OrderingPartyBankClearingNumber;

            return CreditTransferBuilder.GetDebtor(name, account, bankClearingNumber);
        }

        private Creditor GetCreditor()
        {
            // The list is built once, so First and Skip read the same lines. The first line is the
            // name and the rest is the address; an empty beneficiary address makes First throw.
            var line = this.Dta830Part.BeneficiaryAddress.ToList();
            var name = line.First();
            var address = line.Skip(1);

            return CreditTransferBuilder.GetCreditor(name, address);
        }

        private DomesticAccount GetCreditorDomesticAccount()
        {
            return CreditTransferBuilder.GetDomesticAccount(this.Dta830Part.BeneficiaryAccountNumber);
        }

        private InternationalAccount GetCreditorInternationalAccount()
        {
            return CreditTransferBuilder.GetInternationalAccount(this.Dta830Part.BeneficiaryAccountNumber);
        }

        private DomesticFinancialInstitution GetCreditorDomesticFinancialInstitution()
        {
            // Type "A" means the first institution data line holds a BIC. The BIC wins even when a
            // clearing number is also present. When there is neither, the method throws.
            var isBic = this.Dta830Part.BeneficiaryInstitutionType == "A";
            var hasClearingNumber = !Tools.Converter.IsNullOrWhiteSpace(this.Dta830Part.BeneficiaryInstitutionNumber);

            if (isBic)
            {
                var institution = this.Dta830Part.BeneficiaryInstitutionData.First();

                return CreditTransferBuilder.GetDomesticFinancialInstitutionBic(institution);
            }
            else if (hasClearingNumber)
            {
                var institutionNumber = this.Dta830Part.BeneficiaryInstitutionNumber;

                return CreditTransferBuilder.GetDomesticFinancialInstitutionBankCode(institutionNumber);
            }

            throw new Exception("Swift or clearing number required");
        }

        private DomesticForeignCurrencyFinancialInstitution GetCreditorDomesticForeignCurrencyFinancialInstitution()
        {
            // BIC handling matches the domestic euro case. Otherwise the institution is named by
            // its data lines, with the institution number added only when it is not blank.
            var isBic = this.Dta830Part.BeneficiaryInstitutionType == "A";
            if (isBic)
            {
                var value = this.Dta830Part.BeneficiaryInstitutionData.First();

                return CreditTransferBuilder.GetDomesticForeignCurrencyFinancialInstitution(value);
            }
            else
            {
                var institutionLines = this.Dta830Part.BeneficiaryInstitutionData.ToList();
                var name = institutionLines.First();
                var address = institutionLines.Skip(1);
                var institutionNumber = this.Dta830Part.BeneficiaryInstitutionNumber;
                if (!Tools.Converter.IsNullOrWhiteSpace(institutionNumber))
                {
                    return CreditTransferBuilder.GetDomesticForeignCurrencyFinancialInstitution(institutionNumber, name, address);
                }

                return CreditTransferBuilder.GetDomesticForeignCurrencyFinancialInstitution(name, address);
            }
        }

        private InternationalFinancialInstitution GetCreditorInternationalFinancialInstitution()
        {
            var isBic = this.Dta830Part.BeneficiaryInstitutionType == "A";
            if (isBic)
            {
                var value = this.Dta830Part.BeneficiaryInstitutionData.First();

                return CreditTransferBuilder.GetInternationalFinancialInstitution(value);
            }
            else
            {
                // Same rules as the domestic foreign-currency institution: BIC on type "A", else
                // name plus address lines, with an optional institution number choosing the
                // builder overload.
                var line = this.Dta830Part.BeneficiaryInstitutionData.ToList();
                var name = line.First();
                var address = line.Skip(1);
                var institutionNumber = this.Dta830Part.BeneficiaryInstitutionNumber;

                if (!Tools.Converter.IsNullOrWhiteSpace(institutionNumber))
                {
                    return CreditTransferBuilder.GetInternationalFinancialInstitution(institutionNumber, name, address);
                }

                return CreditTransferBuilder.GetInternationalFinancialInstitution(name, address);
            }
        }

        private Communication GetCommunication()
        {
            // All non-blank payment reason lines are passed on, in order.
            var purpose = this.Dta830Part.PaymentReason.ToList();

            return CreditTransferBuilder.GetCommunication(purpose);
        }

        private RestrictedChargeBearer GetChargeBearer()
        {
            // Only the first payment instruction line counts. FirstOrDefault gives null when there
            // is none, and null falls through to Default.
            var value = this.Dta830Part.PaymentInstructions.FirstOrDefault();

            switch (value)
            {
                // Matches must be exact, so "CHG/OUR " or "chg/our" also map to Default.
                case "CHG/OUR": return RestrictedChargeBearer.CHG_OUR;
                case "CHG/BEN": return RestrictedChargeBearer.CHG_BEN;
                default: return RestrictedChargeBearer.Default;
            }
        }

        /// <summary>
        /// The three amount helpers read the same value and currency and differ only in the builder
        /// and the amount type they return.
        /// </summary>
        private EuroAmount GetEuroAmount()
        {
            var amount = this.Dta830Part.PaymentAmountValue;
            var currency = this.Dta830Part.PaymentAmountCurrency;

            return CreditTransferBuilder.GetEuroAmount(amount, currency);
        }

        private ForeignAmount GetForeignAmount()
        {
            var amount = this.Dta830Part.PaymentAmountValue;
            var currency = this.Dta830Part.PaymentAmountCurrency;

            return CreditTransferBuilder.GetForeignAmount(amount, currency);
        }

        private Amount GetAmount()
        {
            var amount = this.Dta830Part.PaymentAmountValue;
            var currency = this.Dta830Part.PaymentAmountCurrency;

            return CreditTransferBuilder.GetAmount(amount, currency);
        }

        private Generator.Tools.Date GetRequestedExecutionDate()
        {
            // The execution date is the date stored with the payment amount in the 830 part, not
            // the header's processing date.
            return CreditTransferBuilder.GetRequestedExecutionDate(this.Dta830Part.PaymentAmountDate);
        }
    }
}
