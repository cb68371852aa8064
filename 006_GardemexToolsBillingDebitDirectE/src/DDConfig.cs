namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    #region Using directives

    using System;

    using Gardemex.Tools.Billing.Shared.Xml;

    #endregion Using directives

    /// <summary>
    /// Contient les informations de configurations necessaires pour le ver01
    /// Qui seraient soit en option, soit differente de ce qui se trouve dans la facture
    /// </summary>
    public class DDConfig : BaseConfig
    {
        #region Properties

        /// <summary>
        /// Identifiant de l'emetteur
        /// </summary>
        public string DDSenderId { get; set; }

        /// <summary>
        /// Date d'echeance de la transaction
        /// </summary>
        public DateTime DDDueDate { get; set; }

        /// <summary>
        /// Compte du prestataire
        /// </summary>
        public string DDDebAccount { get; set; }

        /// <summary>
        /// Compte du client
        /// </summary>
        public string DDCrAccount { get; set; }

        /// <summary>
        /// Type de compte
        /// </summary>
        public string DDCustomerType { get; set; }

        /// <summary>
        /// Message libre
        /// </summary>
        public string DDMessage { get; set; }

        #endregion Properties
    }
}
