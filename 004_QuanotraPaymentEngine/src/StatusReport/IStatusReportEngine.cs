using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.StatusReport;
using System;

namespace Quanotra.Payment.Engine.StatusReport
{
    /// <summary>
    /// Interface pour le dossier de l'engine des status de rapport
    /// </summary>
    public interface IStatusReportEngine
    {
        /// <summary>
        /// Ajout d'une StatusReport au dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="statusReports">les StatusReports de rapports à ajouter</param>
        void AddStatusReports(IUserConfig config, params IStatusReport[] statusReports);

        /// <summary>
        /// Récupère une StatusReport via son orderId et paymentId
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fromArchive">true si le fichier provient des archives, false si or du dossier des ordres</param>
        /// <param name="orderId">l'orderId de la StatusReport</param>
        /// <param name="paymentId">le paymentId de la StatusReport qui est optionnel</param>
        /// <returns>la StatusReport</returns>
        IStatusReport GetStatusReport(IUserConfig config, bool fromArchive, Guid orderId, string paymentId);

        /// <summary>
        /// Vérifie si la StatusReport spécifié existe déjà dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fromArchive">true si le fichier provient des archives, false si or du dossier des ordres</param>
        /// <param name="orderId">l'orderId de la StatusReport</param>
        /// <param name="paymentId">le paymentId de la StatusReport qui est optionnel</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool StatusReportExists(IUserConfig config, bool fromArchive, Guid orderId, string paymentId);
    }
}
