using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Account;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Account
{
    /// <summary>
    /// Interface pour les engines de comptes
    /// </summary>
    public interface IAccountInfoEngine
    {
        /// <summary>
        /// Ajout d'un objet IAccountInfo dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="accountsInfos">les AccountInfos à ajouter</param>
        /// <returns>les ibans des AccountInfos non ajoutés</returns>
        IEnumerable<string> AddAccountsInfos(IUserConfig config, params IAccountInfo[] accountsInfos);

        /// <summary>
        /// Modification d'un objet IAccountInfo dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="iban">l'iban du IAccountInfo à modifier</param>
        /// <param name="newAccountInfo">l'objet contenant les nouvelles valeurs du IAccountInfo</param>
        void ModifyAccountInfo(IUserConfig config, string iban, IAccountInfo newAccountInfo);

        /// <summary>
        /// Suppression d'objets IAccountInfo dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="ibans">les ibans des IAccountInfo à supprimer</param>
        /// <returns>les ibans des IAccountInfo non supprimés</returns>
        IEnumerable<string> RemoveAccountsInfos(IUserConfig config, params string[] ibans);

        /// <summary>
        /// Suppression de tous les IAccountInfo du dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        void DeleteAllAccountsInfos(IUserConfig config);

        /// <summary>
        /// Récupère la liste des ibans des comptes du dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>la liste des ibans des comptes</returns>
        IEnumerable<string> GetIbans(IUserConfig config);

        /// <summary>
        /// Récupère une objet IAccountInfo via son iban
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="iban">l'iban du IAccountInfo à récupérer</param>
        IAccountInfo GetAccountInfo(IUserConfig config, string iban);

        /// <summary>
        /// Vérifie le fichier avec l'iban donné existe dans le dossier spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="iban">l'iban</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool AccountInfoExists(IUserConfig config, string iban);
    }
}
