/*
 * Immutable record of one BVR payment notification: the constructor copies all eighteen arguments
 * into get-only properties. Nothing is validated, so nulls pass through unchanged. The nullable
 * dates, reversal indicator and tax amount stay null when the source supplies no value. Because
 * there are no setters, attaching a V11 line later means building a new instance, which
 * BvrNotificationFactory.WithV11Line does by copying every other property.
 */
using Quanotra.Payment.Model.Payment;
using System;

namespace Quanotra.Payment.Model.Implementation.Bvr
{
    class BvrNotification : Model.Bvr.IBvrNotification
    {
        /// <summary>
        /// Json.NET deserialization uses this constructor and matches JSON names to parameter
        /// names. Renaming a parameter without renaming its property would leave that value at its
        /// default when reading JSON.
        /// </summary>
        public BvrNotification(string identification,
                               string transactionCode,
                               string bankTransactionCode,
                               bool isCredit,
                               bool? reversalIndicator,
                               string clientBvrNumber,
                               string bvrReferenceNumber,
                               string currency,
                               decimal amount,
                               IParty debtor,
                               IParty creditor,
                               DateTime? submissionDate,
                               DateTime? processingDate,
                               DateTime? accountingDate,
                               string rejectionCode,
                               string taxCurrency,
                               decimal? taxAmount,
                               string v11Line = null)
        {
            this.Identification = identification;
            this.TransactionCode = transactionCode;
            this.BankTransactionCode = bankTransactionCode;
            this.IsCredit = isCredit;
            this.ReversalIndicator = reversalIndicator;
            this.ClientBvrNumber = clientBvrNumber;
            this.BvrReferenceNumber = bvrReferenceNumber;
            this.Currency = currency;
            this.Amount = amount;
            this.Debtor = debtor;
            this.Creditor = creditor;
            this.SubmissionDate = submissionDate;
            this.ProcessingDate = processingDate;
            this.AccountingDate = accountingDate;
            this.RejectionCode = rejectionCode;
            this.TaxCurrency = taxCurrency;
            this.TaxAmount = taxAmount;
            this.V11Line = v11Line;
        }

        public string Identification { get; }
        public string TransactionCode { get; }
        public string BankTransactionCode { get; }
        public bool IsCredit { get; }
        public bool? ReversalIndicator { get; }
        public string ClientBvrNumber { get; }
        public string BvrReferenceNumber { get; }
        public string Currency { get; }
        public decimal Amount { get; }
        public IParty Debtor { get; }
        public IParty Creditor { get; }
        public DateTime? SubmissionDate { get; }
        public DateTime? ProcessingDate { get; }
        public DateTime? AccountingDate { get; }
        public string RejectionCode { get; }
        public string TaxCurrency { get; }
        public decimal? TaxAmount { get; }
        /// <summary>
        /// Null unless supplied; with the factory's serialization settings, a null value is left
        /// out of the JSON.
        /// </summary>
        public string V11Line { get; }
    }
}
