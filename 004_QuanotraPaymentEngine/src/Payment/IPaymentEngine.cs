using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Payment
{
    /// <summary>
    /// Indique le status des paiements
    /// </summary>
    public enum PaymentStatuses
    {
        /// <summary>
        /// Status used to pick which set of an order's payments to check, count or read; a payment
        /// is looked up under the status passed in, so the same id can be missing under one status
        /// and present under another.
        /// </summary>
        Pending,
        /// <summary>
        /// Orders refuse to be untransmitted without released payments, as
        /// UntransmittedNoReleasedPaymentsError shows.
        /// </summary>
        Released,
        Rejected,
        /// <summary>
        /// Accepted, Rejected and Executed are set per payment through the SetPayments* calls, each
        /// returning the ids it could not change.
        /// </summary>
        Accepted,
        /// <summary>
        /// Archiving needs completed payments, as ArchiveNoCompletedPaymentsError shows.
        /// </summary>
        Executed
    }

    /// <summary>
    /// Interface pour les engines de paiements
    /// </summary>
    public interface IPaymentEngine
    {
        #region Atomic payment methods

        /// <summary>
        /// Créer le paiement
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="paymentId">le nom du paiement</param>
        /// <param name="content">la valeur du fichier à créer</param>
        bool CreatePayment(IUserConfig config, string paymentId, IAtomicPayment content);

        /// <summary>
        /// Supprime des paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="paymentsIds">les ids des paiements à supprimer</param>
        /// <returns>les ids des paiements non supprimés</returns>
        IEnumerable<string> DeletePayments(IUserConfig config, params string[] paymentsIds);

        #endregion

        #region Bundled payment methods

        /// <summary>
        /// Ajoute des paiements déjà créés à un ordre de paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="paymentsIds">les ids des paiements à ajouter</param>
        /// <returns>les ids des paiements non ajoutés</returns>
        IEnumerable<string> AddPayments(IUserConfig config, Guid orderId, params string[] paymentsIds);

        /// <summary>
        /// Retire des paiements d'un ordre de paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="paymentsIds">les ids des paiements à retirer</param>
        /// <returns>les ids des paiements non retirés</returns>
        IEnumerable<string> RemovePayments(IUserConfig config, Guid orderId, params string[] paymentsIds);

        /// <summary>
        /// Créer un ordre de paiement
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="debtorIban">l'iban du débiteur</param>
        /// <param name="title">le titre que l'on souhaite donner à l'ordre</param>
        /// <param name="text">le texte que l'on souhaite donner à l'ordre</param>
        /// <param name="isSalary">true si c'est un ordre de paiement de salaires, false sinon</param>
        /// <param name="batchBooking">true si l'on veut booker les paiements en masse, false sinon</param>
        /// <param name="adviceMode">le mode d'avis que l'on veut utiliser</param>
        void CreateOrder(IUserConfig config, Guid orderId, string debtorIban, string title, string text, bool isSalary, bool? batchBooking, AdviceModes? adviceMode);

        /// <summary>
        /// Modifie un ordre de paiement
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="title">le titre que l'on souhaite donner à l'ordre</param>
        /// <param name="text">le texte que l'on souhaite donner à l'ordre</param>
        /// <param name="isSalary">true si c'est un ordre de paiement de salaires, false sinon</param>
        /// <param name="batchBooking">true si l'on veut booker les paiements en masse, false sinon</param>
        /// <param name="adviceMode">le mode d'avis que l'on veut utiliser</param>
        void ModifyOrder(IUserConfig config, Guid orderId, string title, string text, bool isSalary, bool? batchBooking, AdviceModes? adviceMode);

        /// <summary>
        /// Valider un ordre de paiement et le marquer comme transmis.
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        void CommitOrder(IUserConfig config, Guid orderId);

        /// <summary>
        /// Permet de savoir si un ordre doit être transmis de façon automatique/manuelle
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="newTransmissionState">le nouveau type de transfert à utiliser</param>
        void SetOrderTransmissionState(IUserConfig config, Guid orderId, TransmissionStates newTransmissionState);

        /// <summary>
        /// Permet de définir si le paiement doit être effectué par DTA ou non
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        void SetOrderAsDta(IUserConfig config, Guid orderId);

        /// <summary>
        /// Annuler un ordre de paiement
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        void AbortOrder(IUserConfig config, Guid orderId);

        /// <summary>
        /// Archiver un ordre complet
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        void ArchiveOrder(IUserConfig config, Guid orderId);

        /// <summary>
        /// Définir les paiements comme acceptés
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="paymentsIds">les ids des paiements</param>
        /// <returns>les ids des paiements non changés</returns>
        IEnumerable<string> SetPaymentsAccepted(IUserConfig config, Guid orderId, params string[] paymentsIds);

        /// <summary>
        /// Définir les paiements comme refusés
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="paymentsIds">les ids des paiements</param>
        /// <returns>les ids des paiements non changés</returns>
        IEnumerable<string> SetPaymentsRejected(IUserConfig config, Guid orderId, params string[] paymentsIds);

        /// <summary>
        /// Définir les paiements comme exécutés
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="paymentsIds">les ids des paiements</param>
        /// <returns>les ids des paiements non changés</returns>
        IEnumerable<string> SetPaymentsExecuted(IUserConfig config, Guid orderId, params string[] paymentsIds);

        /// <summary>
        /// Deletes the payments that are not yet part of an order, the same set that
        /// GetPendingPayments and GetPendingPaymentsCount read.
        /// </summary>
        void DeletePendingPayments(IUserConfig config);

        #endregion

        #region Order methods

        /// <summary>
        /// Vérifie si l'ordre avec l'id donné existe
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <returns>true si l'ordre existe, false sinon</returns>
        bool OrderExists(IUserConfig config, Guid orderId);

        /// <summary>
        /// Récupère les identifiants des ordres
        /// </summary>
        /// <param name="config">La configuration</param>
        /// <returns>Les identifiants des ordres</returns>
        IEnumerable<Guid> GetOrdersIds(IUserConfig config);

        /// <summary>
        /// Reads an order that has not been archived; archived orders are read through
        /// IArchiveEngine.GetOrderInfo.
        /// </summary>
        IOrderInfo GetOrderInfo(IUserConfig config, Guid orderId);

        #endregion

        #region PaymentFileDefinitions methods

        /// <summary>
        /// Vérifie si une définition d'ordre de paiement existe déjà dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <returns>Vrai si le paiement existe</returns>
        bool PaymentFileDefinitionExists(IUserConfig config, Guid orderId);

        /// <summary>
        /// Crée ou remplace la définition de l'ordre de paiement, si la définition n'existait pas déjà dans le dossier, la crée
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="paymentFileDefinition">la définition dans laquelle se trouvent les informations à mettre à jour</param>
        /// <returns>soit la définition a été nouvellement créée (true), soit elle a été écrasée (false)</returns>
        bool SetPaymentFileDefinition(IUserConfig config, Guid orderId, IPaymentFileDefinition paymentFileDefinition);

        /// <summary>
        /// Récupère la définition de l'ordre
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <returns>la définition de l'ordre</returns>
        IPaymentFileDefinition GetPaymentFileDefinition(IUserConfig config, Guid orderId);

        /// <summary>
        /// Récupère toutes les définitions d'ordres de paiement
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>toutes les définitions d'ordres de paiement</returns>
        IObservable<IPaymentFileDefinition> GetAllPaymentFileDefinitions(IUserConfig config);

        #endregion

        #region AtomicPayment methods

        /// <summary>
        /// Vérifie le paiement avec l'id donné existe
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="status">le status du paiement</param>
        /// <param name="paymentId">l'id du paiement</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool PaymentExists(IUserConfig config, Guid orderId, PaymentStatuses status, string paymentId);

        /// <summary>
        /// Récupère la valeur d'un paiement existant
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="orderId">l'id de l'ordre</param>
        /// <param name="status">le status du paiement</param>
        /// <param name="paymentId">l'id du paiement</param>
        /// <returns>l'objet paiement, null s'il n'existe pas</returns>
        IAtomicPayment GetPaymentContent(IUserConfig config, Guid orderId, PaymentStatuses status, string paymentId);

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

        #endregion

        #region PendingAtomicPayment methods

        /// <summary>
        /// Indique si le paiement spécifié existe déjà dans le dossier des paiements pending
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="paymentId">l'id du paiement</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool PendingPaymentExists(IUserConfig config, string paymentId);

        /// <summary>
        /// Récupère un paiement
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="paymentId">l'id du paiement</param>
        IAtomicPayment GetPendingPaymentContent(IUserConfig config, string paymentId);

        /// <summary>
        /// Récupère le nombre de paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>le nombre de paiements</returns>
        int GetPendingPaymentsCount(IUserConfig config);

        /// <summary>
        /// Récupère des paiements
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>l'iObservable des paiements</returns>
        IObservable<IAtomicPayment> GetPendingPayments(IUserConfig config);

        #endregion
    }
}
