using System;

namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les ordres.
    /// </summary>
    public interface IOrderInfo
    {
        /// <summary>
        /// Identifiant unique de l'ordre.
        /// </summary>
        Guid OrderId { get; }

        /// <summary>
        /// Iban du compte du donneur d'ordre.
        /// </summary>
        string DebtorIban { get; }

        /// <summary>
        /// Titre de l'ordre.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Texte de l'ordre.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Dates de l'ordre.
        /// </summary>
        IOrderDates Dates { get; }

        /// <summary>
        /// Etat de la transmission.
        /// </summary>
        TransmissionStates? TransmissionState { get; }

        /// <summary>
        /// Indique si l'ordre provient d'un fichier DTA importé ; null est traité comme faux.
        /// </summary>
        bool? IsDta { get; }

        /// <summary>
        /// Options de génération.
        /// </summary>
        IOrderGenerationOptions GenerationOptions { get; }
    }
}
