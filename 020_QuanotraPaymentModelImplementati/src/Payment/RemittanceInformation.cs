/*
 * Holds remittance details as a communication text, a reference number and a creditor reference;
 * each defaults to null, so callers pass only the ones they have.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class RemittanceInformation : IRemittanceInformation {
        public RemittanceInformation(string communication = null, string referenceNumber = null, string creditorReference = null) {
            this.Communication = communication;
            this.ReferenceNumber = referenceNumber;
            this.CreditorReference = creditorReference;
        }
        public string Communication { get; }
        public string ReferenceNumber { get; }
        public string CreditorReference { get; }
    }
}
