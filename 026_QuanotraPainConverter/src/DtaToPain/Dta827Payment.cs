/*
 * Turns one Dta827Part plus the shared DtaHeaderPart into a credit-transfer Payment. GetPayment
 * first classifies the record with GetPaymentType, then one of three builders assembles a
 * BankIsPayment or DomesticPayment from small Get helpers that reread fields through Builder.
 * Debtor, amount, execution date and communication are built the same way on every path; only the
 * creditor, its account and its financial institution differ. No state is kept beyond the two
 * parts, so each GetPayment call rebuilds everything.
 */
using System;
using System.Linq;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{
    /// <summary>
    /// This class represents payments that do not result from an ISR
    /// transaction.
    /// </summary>
    internal sealed class Dta827Payment
        : DtaPayment
    {
        public Dta827Payment(DtaHeaderPart dtaHeaderPart, Dta827Part dta827Part)
            : base(dtaHeaderPart)
        {
            ExceptionThrower.ThrowIfNull(dta827Part, nameof(dta827Part));

            this.dta827Part = dta827Part;
        }

        public Dta827Part Dta827Part => this.dta827Part;

        public override Payment GetPayment()
        {
            try
            {
                // PostalOrder and any unlisted value end in NotImplementedException, which reaches
                // the catch below like any other failure.
                switch (this.GetPaymentType())
                {
                    case PaymentType.BankPayment:
                        return this.GetBankPayment();

                    case PaymentType.BankPaymentWithPostalAccount:
                        return this.GetBankPaymentWithPostalAccount();

                    case PaymentType.PostalPayment:
                        return this.GetPostalPayment();

                    case PaymentType.PostalOrder:
                        throw new NotImplementedException();

                    default:
                        throw new NotImplementedException();
                }
            }
            catch (Exception exception)
            {
                // The amount is read again for an error message; if that read fails, the original
                // exception object is rethrown.
                try
                {
                    var amount = ((Amount)this.GetAmount()).Value.Value;
                    throw new Exception(string.Format($"Error in payment  amount {amount}"), exception);
                }
                catch (Exception)
                {
                    throw exception;
                }
            }
        }

        private enum PaymentType
        {
            /// <summary>
            /// Account number fields in the DTA file are interpreted as IBAN,
            /// DisAg (national deposit agreement scheme) and "old" account
            /// numbers for postal account, bank or credit institution.
            /// </summary>
            BankPayment,

            /// <summary>
            /// Account number fields in the DTA file are interpreted as
            /// another "old" account number for postal account (target IBAN)
            /// and the DTA header's beneficiary bank's BC number.
            /// </summary>
            PostalPayment,

            PostalOrder,

            /// <summary>
            /// Account number fields in the DTA file are interpreted as IBAN,
            /// DisAg (national deposit agreement scheme) and "old" account
            /// numbers for postal account, bank or credit institution and
            /// when there is an end beneficiary, its address and postal
            /// account number where the creditor's bank is PostFinance.
            /// </summary>
            BankPaymentWithPostalAccount
        }

        /// <summary>
        /// The checks are ordered, so a header clearing number wins even when an end beneficiary is
        /// present. EndBeneficiaryAccountNumber is null only when GetStringAt returns null for
        /// block index 4; a present but blank field trims to an empty string and still counts as an
        /// end beneficiary. Example: no clearing number, a null end beneficiary account and
        /// beneficiary account "12-3456-7" give PostalPayment; the same record with an empty
        /// beneficiary account gives PostalOrder.
        /// </summary>
        private PaymentType GetPaymentType()
        {
            var hasBankClearingNumber = this.DtaHeaderPart.BeneficiaryBankClearingNumber != null;
            var hasEndBeneficiary = this.Dta827Part.EndBeneficiaryAccountNumber != null;
            var beneficiaryAccountIsEmpty = string.IsNullOrEmpty(this.Dta827Part.BeneficiaryAccountNumber);
            if (hasBankClearingNumber)
            {
                return PaymentType.BankPayment;
            }

            if (hasEndBeneficiary)
            {
                return PaymentType.BankPaymentWithPostalAccount;
            }

            if (beneficiaryAccountIsEmpty)
            {
                return PaymentType.PostalOrder;
            }

            return PaymentType.PostalPayment;
        }

        /// <summary>
        /// The block 2 beneficiary is the creditor, its account is read as an IsBankAccount, and
        /// the institution comes from the header's BeneficiaryBankClearingNumber, which
        /// GetPaymentType has already found non-null.
        /// </summary>
        private BankIsPayment GetBankPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var creditorAccount = this.GetCreditorAccountForBankPayment();
            var financialInstitution = this.GetCreditorFinancialInstitutionForBankPayment();
            var communication = this.GetCommunication();

            return new BankIsPayment(
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: financialInstitution,
                amount: this.GetAmount(),
                endToEndIdentification: this.GetEndToEndIdentification(),
                requestedExecutionDate: this.GetRequestedExecutionDate(),
                communication: communication,
                purpose: this.GetPaymentPurpose());
        }

        /// <summary>
        /// The end beneficiary becomes the creditor with its own account, while the block 2
        /// beneficiary becomes the creditor's financial institution, identified by its first
        /// address line and its account number.
        /// </summary>
        private BankIsPayment GetBankPaymentWithPostalAccount()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditorForBankPaymentWithPostalAccount();
            var creditorAccount = this.GetCreditorAccountForBankPaymentWithPostalAccount();
            var financialInstitution = this.GetCreditorFinancialInstitutionForBankPaymentWithPostalAccount();
            var communication = this.GetCommunication();

            return new BankIsPayment(
                debtor: debtor,
                creditor: creditor,
                creditorAccount: creditorAccount,
                creditorFinancialInstitution: financialInstitution,
                amount: this.GetAmount(),
                endToEndIdentification: this.GetEndToEndIdentification(),
                requestedExecutionDate: this.GetRequestedExecutionDate(),
                communication: communication,
                purpose: this.GetPaymentPurpose());
        }

        /// <summary>
        /// The beneficiary account is built as a PostalAccount and converted to DomesticAccount;
        /// any failure there reaches GetPayment's handler. The institution is not taken from the
        /// record.
        /// </summary>
        private DomesticPayment GetPostalPayment()
        {
            var debtor = this.GetDebtor();
            var creditor = this.GetCreditor();
            var credittorAccount = (DomesticAccount)this.GetCreditorAccountForPostalPayment();
            var financialInstitution = this.GetCreditorFinancialInstitutionAsPostFinance();
            var communication = this.GetCommunication();

            return new DomesticPayment(
                debtor: debtor,
                creditor: creditor,
                creditorAccount: credittorAccount,
                creditorFinancialInstitution: financialInstitution,
                amount: this.GetAmount(),
                endToEndIdentification: this.GetEndToEndIdentification(),
                requestedExecutionDate: this.GetRequestedExecutionDate(),
                communication: communication,
                purpose: this.GetPaymentPurpose());
        }

        /// <summary>
        /// The first ordering-party line is the debtor name; First throws on an empty sequence,
        /// which aborts the whole payment.
        /// </summary>
        private Debtor GetDebtor()
            => Builder.GetDebtor(
                this.Dta827Part.OrderingPartyAddress.First(),
                this.Dta827Part.AccountToBeDebited,
                this.DtaHeaderPart.OrderingPartyBankClearingNumber);

        /// <summary>
        /// ToList reads the address once; the first line becomes the name and the remaining lines
        /// the address.
        /// </summary>
        private Creditor GetCreditor()
        {
            var address = this.Dta827Part.BeneficiaryAddress.ToList();
            var name = address.First();
            var line = address.Skip(1);
            return Builder.GetCreditor(name, line);
        }

        private Creditor GetCreditorForBankPaymentWithPostalAccount()
        {
            var address = this.Dta827Part.EndBeneficiaryAddress.ToList();
            var name = address.First();
            var line = address.Skip(1);
            return Builder.GetCreditor(name, line);
        }

        private IsBankAccount GetCreditorAccountForBankPayment()
            => Builder.GetIsBankAccount(this.Dta827Part.BeneficiaryAccountNumber);

        /// <summary>
        /// Reached only on the end-beneficiary path, where GetPaymentType has seen a non-null
        /// EndBeneficiaryAccountNumber.
        /// </summary>
        private IsBankAccount GetCreditorAccountForBankPaymentWithPostalAccount()
            => Builder.GetIsBankAccount(this.Dta827Part.EndBeneficiaryAccountNumber);

        private PostalAccount GetCreditorAccountForPostalPayment()
            => Builder.GetPostalAccount(this.Dta827Part.BeneficiaryAccountNumber);

        private DomesticIsBankFinancialInstitution GetCreditorFinancialInstitutionForBankPayment()
            => Builder.GetDomesticIsBankFinancialInstitution(this.DtaHeaderPart.BeneficiaryBankClearingNumber);

        /// <summary>
        /// A fixed BIC string, so every postal payment names the same institution.
        /// </summary>
        private DomesticFinancialInstitution GetCreditorFinancialInstitutionAsPostFinance()
            => Builder.GetDomesticFinancialInstitutionBic("POFICHBEXXX");

        /// <summary>
        /// Reads the block 2 beneficiary, not the end beneficiary, to describe the institution
        /// holding the end beneficiary's account.
        /// </summary>
        private DomesticIsBankFinancialInstitution GetCreditorFinancialInstitutionForBankPaymentWithPostalAccount()
        {
            var name = this.Dta827Part.BeneficiaryAddress.First();
            var postalAccount= this.Dta827Part.BeneficiaryAccountNumber;
            return Builder.GetDomesticIsBankFinancialInstitution(name, postalAccount);
        }

        /// <summary>
        /// All payment-reason lines from block index 3 form the communication.
        /// </summary>
        private Communication GetCommunication()
            => Builder.GetCommunication(
                this.Dta827Part.PaymentReason.ToList());

        private SwissFrancOrEuroAmount GetAmount()
            => Builder.GetSwissFrancAmount(
                this.Dta827Part.PaymentAmountValue,
                this.Dta827Part.PaymentAmountCurrency);

        /// <summary>
        /// The date comes from the header, so every payment built with the same header gets the
        /// same date.
        /// </summary>
        private Date GetRequestedExecutionDate()
            => Builder.GetRequestedExecutionDate(this.DtaHeaderPart.RequestedProcessingDate);

        private readonly Dta827Part dta827Part;
    }
}
