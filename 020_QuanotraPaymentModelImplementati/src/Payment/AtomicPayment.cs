/*
 * Holds one payment as read-only values taken from thirteen constructor arguments, stored exactly
 * as passed with no validation or defaults. Debtor and creditor are IParty references and the
 * remittance details an IRemittanceInformation, so the payment points at those objects instead of
 * copying their contents.
 */
using Quanotra.Payment.Model.Payment;
using System;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class AtomicPayment : IAtomicPayment {
        public AtomicPayment(
            string identification,
            string type,
            IParty debtor,
            IParty creditor,
            decimal? amount,
            string currency,
            IRemittanceInformation remittanceInformation,
            DateTime? requestedExecutionDate,
            string chargeBearer,
            string reason,
            string paymentMethod,
            string localInstrument,
            string serviceLevel) {
            // The assignments follow a different order from the parameters, which changes nothing,
            // since each argument goes to its own property.
            this.Debtor = debtor;
            this.Type = type;
            this.Creditor = creditor;
            this.Amount = amount;
            this.Currency = currency;
            this.RemittanceInformation = remittanceInformation;
            this.Identification = identification;
            this.RequestedExecutionDate = requestedExecutionDate;
            this.PaymentMethod = paymentMethod;
            this.ChargeBearer = chargeBearer;
            this.LocalInstrument = localInstrument;
            this.ServiceLevel = serviceLevel;
            this.Reason = reason;
        }

        public string Identification { get; }

        public string Type { get; }

        public IParty Debtor { get; }

        public IParty Creditor { get; }

        /// <summary>
        /// Amount and RequestedExecutionDate are nullable, so a payment can be created without
        /// either value.
        /// </summary>
        public decimal? Amount { get; }

        public string Currency { get; }

        public DateTime? RequestedExecutionDate { get; }

        public string PaymentMethod { get; }

        public string Reason { get; }

        public string ChargeBearer { get; }

        public string LocalInstrument { get; }

        public string ServiceLevel { get; }

        public IRemittanceInformation RemittanceInformation { get; }
    }
}
