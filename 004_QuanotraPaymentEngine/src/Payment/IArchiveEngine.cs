using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Payment
{
    /// <summary>
    /// Interface pour les engines des archives
    /// </summary>
    public interface IArchiveEngine
    {
        /// <summary>
        /// Déplacer un ordre complet dans les archives
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        void MoveOrderToArchive(IUserConfig config, Guid orderId);

        /// <summary>
        /// Déplacer un ordre complet dans les "pending", en changeant son status en non transmis
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        void UnarchiveOrder(IUserConfig config, Guid orderId);

        /// <summary>
        /// Vérifie si l'ordre avec l'id donné existe dans les archives
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <returns>true si l'ordre existe, false sinon</returns>
        bool OrderExists(IUserConfig config, Guid orderId);

        /// <summary>
        /// Récupère les identifiants des ordres des archives
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="ignoredOrdersCount">index au-delà duquel les ordres sont retournés</param>
        /// <param name="totalOrders">nombre max d'ordres à retourner</param>
        /// <returns>les identifiants des ordres</returns>
        IEnumerable<Guid> GetOrdersIds(IUserConfig config, int ignoredOrdersCount, int totalOrders);

        /// <summary>
        /// Récupère les informations sur l'ordre depuis les archives
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        IOrderInfo GetOrderInfo(IUserConfig config, Guid orderId);

        /// <summary>
        /// Récupère le nombre de paiements de l'ordre avec l'id spécifié, avec le status spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="status">le status des paiements à retourner</param>
        /// <returns>le nombre de paiements de l'ordre</returns>
        int GetPaymentsFromOrderCount(IUserConfig config, Guid orderId, PaymentStatuses status);

        /// <summary>
        /// Récupère les paiements de l'ordre avec l'id spécifié, avec le status spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="status">le status des paiements à retourner</param>
        /// <returns>les paiements de l'ordre</returns>
        IObservable<IAtomicPayment> GetPaymentsFromOrder(IUserConfig config, Guid orderId, PaymentStatuses status);
    }
}
