using System;

namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les paiements atomiques.
    /// </summary>
    public interface IAtomicPayment
    {
        /// <summary>
        /// Identification du paiement.
        /// P11
        /// </summary>
        string Identification { get; }

        /// <summary>
        /// Type de paiement.
        /// A1
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Donneur d'ordre.
        /// </summary>
        IParty Debtor { get; }

        /// <summary>
        /// Bénéficiaire.
        /// </summary>
        IParty Creditor { get; }

        /// <summary>
        /// Informations sur le paiement.
        /// </summary>
        IRemittanceInformation RemittanceInformation { get; }

        /// <summary>
        /// Montant du paiement atomique.
        /// </summary>
        decimal? Amount { get; }

        /// <summary>
        /// Monnaie du montant.
        /// </summary>
        string Currency { get; }

        /// <summary>
        /// Date d'exécution du paiement.
        /// </summary>
        DateTime? RequestedExecutionDate { get; }

        /// <summary>
        /// Raison de l'avis de débit.
        /// </summary>
        string Reason { get; }

        /// <summary>
        /// Partie qui supporte les frais de transactions.
        /// </summary>
        string ChargeBearer { get; }

        /// <summary>
        /// Facultatif, uniquement pour domestic.
        /// </summary>
        string LocalInstrument { get; }

        /// <summary>
        /// SEPA et XBorder sont obligatoires.
        /// </summary>
        string ServiceLevel { get; }

        /// <summary>
        /// Informations pour les paiements par BVR.
        /// </summary>
        string PaymentMethod { get; }
    }
}
