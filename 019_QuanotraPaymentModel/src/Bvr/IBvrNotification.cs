using Quanotra.Payment.Model.Payment;

using System;

namespace Quanotra.Payment.Model.Bvr
{
    /// <summary>
    /// One reference-slip credit or debit read from a bank file; Identification matches it to a row
    /// of the bank's CSV.
    /// </summary>
    public interface IBvrNotification
    {
        // Est utilisée pour être concordé avec le csv de la banque
        string Identification { get; }

        // Code de transaction
        string TransactionCode { get; }

        // Code de transaction interne à la banque
        string BankTransactionCode { get; }

        // Est-ce un crédit
        bool IsCredit { get; }

        // Est-ce un extourne
        bool? ReversalIndicator { get; }

        // Numéro du du compte de facturation (équivaut à un IBAN)
        string ClientBvrNumber { get; }

        // Numéro du compte de la facture
        string BvrReferenceNumber { get; }

        // Monnaie du montant de la facture (CHF, EUR)
        string Currency { get; }

        // Montant du BVR
        decimal Amount { get; }

        // Donneur d'ordre
        IParty Debtor { get; }

        // Bénéficiaire
        IParty Creditor { get; }

        // Date de soumission du BVR
        DateTime? SubmissionDate { get; }

        // Date de traitement du BVR
        DateTime? ProcessingDate { get; }

        // Date de comptabilisation du BVR
        DateTime? AccountingDate { get; }

        // Code de rejet
        string RejectionCode { get; }

        // Monnaie de la taxe
        string TaxCurrency { get; }

        // Montant de la taxe
        decimal? TaxAmount { get; }

        // Ligne d'action v11
        string V11Line { get; }
    }
}
