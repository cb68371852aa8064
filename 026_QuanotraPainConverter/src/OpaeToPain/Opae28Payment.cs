/*
 * Turns one OPAE type 28 record into an ISR payment for the pain generator. GetPayment gathers the
 * debtor, creditor, ISR account, reference and amount through private getters that read the record
 * part or the shared header and convert through the Builder helpers. It then adds the base class's
 * end-to-end id, execution date and purpose.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.CreditTransfer;
    using Quanotra.Pain.Generator.Tools;

    using PaymentBuilder = Quanotra.Pain.Converter.Tools.Builder;

    internal sealed class Opae28Payment : OpaePayment
    {
        private readonly Opae28Part opae28Part;

        public Opae28Payment(OpaeHeaderPart header, Opae28Part opae28Part, bool isGardemexSalary)
            : base(header,  isGardemexSalary)
        {
            opae28Part.ThrowIfNull("opae28Part");
            this.opae28Part = opae28Part;
        }

        private Opae28Part Opae28Part
        {
            get
            {
                return this.opae28Part;
            }
        }

        public override Payment GetPayment()
        {
            try
            {
                var debtor = this.GetDebtor();
                var creditor = this.GetCreditor();
                var account = this.GetIsrAccount();
                var isrReferenceNumber = this.GetIsrReferenceNumber();
                var endToEndIdentification = this.GetEndToEndIdentification();
                var payment = new IsrPayment(
                    debtor,
                    account,
                    isrReferenceNumber,
                    this.GetAmount(),
                    endToEndIdentification,
                    this.GetRequestedExecutionDate(),
                    creditor,
                    this.GetPaymentPurpose());
                return payment;
            }
            catch (Exception e)
            {
                // On failure the amount is read again to label the error. If even that fails, the
                // original exception is rethrown; if only the account fails, the message carries
                // the amount; otherwise it carries both the account number and the amount,
                // wrapping the original as the inner exception.
                var amount = 0.0M;
                var number = string.Empty;

                try
                {
                     amount = this.GetAmount().Value.Value;
                }
                catch (Exception)
                {
                    throw e;
                }

                try
                {
                    number = this.GetIsrAccount().Number.Value;
                }
                catch (Exception)
                {
                    throw new Exception(string.Format("Error in payment  amount {0}", amount), e);
                }

                throw new Exception(string.Format("Error in payment for {0} with amount {1}", number, amount), e);

            }
        }

        private Debtor GetDebtor()
        {
            var name = this.Opae28Part.OrderingPartyName;
            var postalAccount = this.Header.OrderingPartyAccountNumber;
            var debtor = PaymentBuilder.GetPostalDebtor(name, postalAccount);
            return debtor;
        }

        /// <summary>
        /// Opae28Part exposes no beneficiary address, so only the name is passed.
        /// </summary>
        private Creditor GetCreditor()
        {
            var name = this.Opae28Part.BeneficiaryName;
            var creditor = PaymentBuilder.GetCreditor(name);
            return creditor;
        }

        /// <summary>
        /// Opae28Part has already stripped leading whitespace and a four-zero prefix, so a
        /// five-digit participant number arrives in that form.
        /// </summary>
        private IsrAccount GetIsrAccount()
        {
            var number = this.Opae28Part.IsrAccountNumber;
            var account = PaymentBuilder.GetIsrAccount(number);
            return account;
        }

        private IsrReferenceNumber GetIsrReferenceNumber()
        {
            var number = this.Opae28Part.IsrReferenceNumber;
            return PaymentBuilder.GetIsrReferenceNumber(number);
        }

        /// <summary>
        /// Unlike types 27 and 37, the amount goes through GetSwissFrancAmount together with the
        /// record's currency field.
        /// </summary>
        private SwissFrancOrEuroAmount GetAmount()
        {
            var amount = this.Opae28Part.Amount;
            var currency = this.Opae28Part.Currency;
            var swissFrancOrEuroAmount = PaymentBuilder.GetSwissFrancAmount(amount, currency);
            return swissFrancOrEuroAmount;
        }
    }
}
