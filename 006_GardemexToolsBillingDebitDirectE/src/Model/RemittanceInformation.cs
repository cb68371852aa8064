/*
 * Immutable remittance details of a transaction: a communication text, a reference number, a
 * creditor reference and an accounting text.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class RemittanceInformation
    {
        public string Communication { get; }
        public string ReferenceNumber { get; }
        public string CreditorReference { get; }
        public string AccountingText { get; }

        public RemittanceInformation(string communication, string referenceNumber, string creditorReference, string accountingText)
        {
            Communication = communication;
            ReferenceNumber = referenceNumber;
            CreditorReference = creditorReference;
            AccountingText = accountingText;
        }
    }
}
