using System;

namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les dates de l'ordre.
    /// </summary>
    public interface IOrderDates
    {
        /// <summary>
        /// Date de création de l'ordre.
        /// </summary>
        DateTime? CreationDate { get; }

        /// <summary>
        /// Date de transmission de l'ordre.
        /// </summary>
        DateTime? TransmissionDate { get; }

        /// <summary>
        /// Date de dernière modification.
        /// </summary>
        DateTime? LastModificationDate { get; }

        /// <summary>
        /// Date d'archivage.
        /// </summary>
        DateTime? ArchivingDate { get; }
    }
}
