using System;
using System.Linq;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{
    /// <summary>
    /// This class represents a payment that results from an ISR transaction.
    /// </summary>
    internal sealed class Dta826Payment
        : DtaPayment
    {
        /// <summary>
        /// A null part throws at once, so every later getter can assume the part exists.
        /// </summary>
        public Dta826Payment(DtaHeaderPart dtaHeaderPart, Dta826Part dta826Part)
            : base(dtaHeaderPart)
        {
            ExceptionThrower.ThrowIfNull(dta826Part, nameof(dta826Part));

            this.dta826Part = dta826Part;
        }

        public Dta826Part Dta826Part => this.dta826Part;

        /// <summary>
        /// Failures are rethrown with the amount and, if it can be read, the ISR account number. If
        /// the amount cannot be read, the original exception propagates. If only the account fails,
        /// the message carries the amount alone.
        /// </summary>
        public override Payment GetPayment()
        {
            try
            {
                return new IsrPayment(
                    debtor: this.GetDebtor(),
                    isrAccount: this.GetIsrAccount(),
                    isrReferenceNumber: this.GetIsrReferenceNumber(),
                    amount: this.GetAmount(),
                    endToEndIdentification: this.GetEndToEndIdentification(),
                    requestedExecutionDate: this.GetRequestedExecutionDate(),
                    creditor: this.GetCreditor(),
                    purpose: this.GetPaymentPurpose()
                );
            }
            catch (Exception exception)
            {
                var amount = 0.0m;
                var esrAccount = "";

                try
                {
                    // The casts widen the results to their base types so .Value and .Number can be
                    // read.
                    amount = ((Amount)this.GetAmount()).Value.Value;
                }
                catch (Exception)
                {
                    // Rethrowing the captured exception object resets its stack trace.
                    throw exception;
                }

                try
                {
                    esrAccount = ((NumberAccount)this.GetIsrAccount()).Number.Value;
                }
                catch (Exception)
                {
                    throw new Exception(string.Format($"Error in payment  amount {amount}"), exception);
                }

                throw new Exception(string.Format($"Error in payment for {esrAccount} with amount {amount}"), exception);
            }
        }

        /// <summary>
        /// Builds the debtor from the ordering party name, the account to be
        /// debited and the ordering party bank clearing number.
        /// </summary>
        private Debtor GetDebtor()
                => Builder.GetDebtor(
                    this.Dta826Part.OrderingPartyAddress.First(),
                    this.Dta826Part.AccountToBeDebited,
                    this.DtaHeaderPart.OrderingPartyBankClearingNumber);

        /// <summary>
        /// Builds the creditor from the beneficiary address.
        /// </summary>
        private Creditor GetCreditor()
        {
            var address = this.Dta826Part.BeneficiaryAddress.ToList();
            var name = address.First();
            var line = address.Skip(1);
            return Builder.GetCreditor(name, line);
        }

        /// <summary>
        /// Builds an IsrAccount from the creditor ESR account number.
        /// </summary>
        private IsrAccount GetIsrAccount()
            => Builder.GetIsrAccount(
                    this.Dta826Part.BeneficiaryIsrAccountNumber);

        /// <summary>
        /// Builds an IsrReferenceNumber from the creditor ESR reference
        /// number.
        /// </summary>
        private IsrReferenceNumber GetIsrReferenceNumber()
            => Builder.GetIsrReferenceNumber(
                    this.Dta826Part.IsrReferenceNumber);

        /// <summary>
        /// Builds an Amount based from the transaction payment amount and
        /// currency.
        /// </summary>
        private SwissFrancOrEuroAmount GetAmount()
            => Builder.GetSwissFrancAmount(
                this.Dta826Part.PaymentAmountValue,
                this.Dta826Part.PaymentAmountCurrency);

        /// <summary>
        /// The execution date comes from the header's requested processing date, not from the
        /// record.
        /// </summary>
        private Date GetRequestedExecutionDate()
            => Builder.GetRequestedExecutionDate(this.DtaHeaderPart.RequestedProcessingDate);

        private readonly Dta826Part dta826Part;
    }
}
