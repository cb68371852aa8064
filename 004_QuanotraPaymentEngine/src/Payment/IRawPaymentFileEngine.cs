using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System;

namespace Quanotra.Payment.Engine.Payment
{
    /// <summary>
    /// Interface pour l'engine des fichiers de paiements
    /// </summary>
    public interface IRawPaymentFileEngine
    {
        /// <summary>
        /// Ajour d'un fichier de paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fromArchive">true si le fichier provient des archives, false si or du dossier des ordres</param>
        /// <param name="orderId">l'orderId du fichier de paiements à ajouter</param>
        /// <param name="rawFile">le fichier de paiements</param>
        void AddRawFile(IUserConfig config, bool fromArchive, Guid orderId, IFile rawFile);

        /// <summary>
        /// Suppression de fichiers de paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fromArchive">true si les fichiers proviennent des archives, false si or du dossier des ordres</param>
        /// <param name="ordersIds">les orderIds des fichiers de paiements à supprimer</param>
        void RemoveRawFiles(IUserConfig config, bool fromArchive, params Guid[] ordersIds);

        /// <summary>
        /// Récupère un fichier de paiements via son orderId
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fromArchive">true si le fichier provient des archives, false si or du dossier des ordres</param>
        /// <param name="orderId">l'orderId du fichier de paiements à récupérer</param>
        /// <returns>le fichier de paiements</returns>
        IFile GetRawFile(IUserConfig config, bool fromArchive, Guid orderId);

        /// <summary>
        /// Vérifie si le fichier avec l'orderId donné existe dans le dossier spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fromArchive">true si le fichier provient des archives, false si or du dossier des ordres</param>
        /// <param name="orderId">l'orderId</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool RawFileExists(IUserConfig config, bool fromArchive, Guid orderId);
    }
}
