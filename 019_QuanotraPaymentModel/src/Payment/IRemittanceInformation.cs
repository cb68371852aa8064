namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les charges du paiement.
    /// </summary>
    public interface IRemittanceInformation
    {
        /// <summary>
        /// BVR Seulement.
        /// </summary>
        string ReferenceNumber { get; }

        /// <summary>
        /// ISO seulement.
        /// </summary>
        string CreditorReference { get; }

        /// <summary>
        /// Texte.
        /// </summary>
        string Communication { get; }
    }
}
