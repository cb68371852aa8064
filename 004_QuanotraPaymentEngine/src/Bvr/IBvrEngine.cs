using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Bvr;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Bvr
{
    /// <summary>
    /// Indique si l'on veut les BVR reçus ou acquittés
    /// </summary>
    public enum BvrStatuses
    {
        /// <summary>
        /// Slips start out as Received; SetBvrsAcknowledged moves them to Acknowledged and
        /// UnackBvrs moves them back, so a given id is looked up under one of these two statuses.
        /// </summary>
        Received,
        /// <summary>
        /// GetAcknowledgedBvrsIds pages only through slips with this status; there is no matching
        /// paging call for Received slips.
        /// </summary>
        Acknowledged
    }

    /// <summary>
    /// Interface pour les engines de Bvrs
    /// </summary>
    public interface IBvrEngine
    {
        /// <summary>
        /// Ajout de bvrs (reçus) dans le dossier spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="bvrObjects">les bvrs à ajouter</param>
        /// <returns>les id des bvrs non ajoutés</returns>
        IEnumerable<string> AddBvrs(IUserConfig config, params IBvrNotification[] bvrObjects);

        /// <summary>
        /// Acquitte des bvrs (déplace du dossier "received" au dossier "acknowledged")
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="bvrIds">les ids des bvr à acquitter</param>
        /// <returns>les ids des bvrs non acquittés</returns>
        IEnumerable<string> SetBvrsAcknowledged(IUserConfig config, params string[] bvrIds);

        /// <summary>
        /// Désacquitte des bvrs (déplace du dossier "acknowledged" au dossier "received")
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="bvrIds">les ids des bvrs à désacquitter</param>
        /// <returns>les ids des bvrs non désacquittés</returns>
        IEnumerable<string> UnackBvrs(IUserConfig config, params string[] bvrIds);

        /// <summary>
        /// Vérifie si un bvr existe dans le dossier spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="status">directory pour savoir quel dossier utiliser</param>
        /// <param name="bvrId">l'id du bvr</param>
        /// <returns>true si le fichier pdf existe, false sinon</returns>
        bool BvrExists(IUserConfig config, BvrStatuses status, string bvrId);

        /// <summary>
        /// Récupère le nombre de bvr
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="status">pour savoir quelle liste de bvr récupérer</param>
        /// <returns>le nombre de bvr</returns>
        int GetBvrsCount(IUserConfig config, BvrStatuses status);

        /// <summary>
        /// Récupère les ids des bvrs acquittés
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="ignoredBvrsCount">index au-delà duquel les bvrs sont retournés</param>
        /// <param name="totalBvrs">nombre de bvrs à retourner</param>
        /// <returns>les ids des bvrs acquittés</returns>
        IEnumerable<string> GetAcknowledgedBvrsIds(IUserConfig config, int ignoredBvrsCount, int totalBvrs);

        /// <summary>
        /// Récupère les bvrs
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="status">pour savoir quelle liste de bvr récupérer</param>
        /// <param name="bvrsIds">les ids des bvrs à retourner: si null, toutes les bvrs du dossier spécifié sont retournées</param>
        /// <returns>les bvrs</returns>
        IObservable<IBvrNotification> GetBvrs(IUserConfig config, BvrStatuses status, IEnumerable<string> bvrsIds = null);
    }
}
