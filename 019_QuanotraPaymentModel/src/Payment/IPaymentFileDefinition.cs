using System.Collections.Generic;

namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les définitions de fichiers de paiements.
    /// </summary>
    public interface IPaymentFileDefinition
    {
        /// <summary>
        /// Identifiant unique.
        /// </summary>
        string Identification { get; }

        /// <summary>
        /// Liste d'ordres composant le fichier avec pour chaque ordre la liste des paiements.
        /// </summary>
        Dictionary<string, IEnumerable<string>> Orders { get; }
    }
}
