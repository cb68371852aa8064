using Quanotra.Payment.Base.Config;
using System.Threading.Tasks;

namespace Quanotra.Payment.Engine
{
    /// <summary>
    /// Interface pour les commits
    /// </summary>
    public interface ICommitEngine
    {
        /// <summary>
        /// Définit un nouveau mot de passe. L'ancien mot de passe doit déjà être entré dans la configuration
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="newPassword">le nouveau mot de passe</param>
        void SetPassword(IUserConfig config, string newPassword);

        /// <summary>
        /// Vérifie si le mot de passe entré dans la configuration est le bon
        /// </summary>
        /// <param name="config">la configuration</param>
        void CheckPassword(IUserConfig config);

        /// <summary>
        /// Valide les modifications
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="message">le message de validation</param>
        Task ApplyChanges(IUserConfig config, string message);

        /// <summary>
        /// Annule les modifications
        /// </summary>
        /// <param name="config">la configuration</param>
        void CancelChanges(IUserConfig config);
    }
}
