namespace Quanotra.Payment.Business.Utils
{
    /// <summary>
    /// Gives one IFinanceUtils for each kind of banking number checked.
    /// </summary>
    public interface IFinanceUtilsFactory
    {
        /// <summary>
        ///     Crée un objet capable de contrôler la validité d'un numéro de clearing bancaire.
        /// </summary>
        IFinanceUtils CreateBankCodeUtils();

        /// <summary>
        ///     Crée un objet capable de contrôler la validité d'un code BIC.
        /// </summary>
        IFinanceUtils CreateBicUtils();

        /// <summary>
        ///     Crée un objet capable de contrôler la validité d'une référence créancier (ISO-11649).
        /// </summary>
        IFinanceUtils CreateCreditorReferenceUtils();

        /// <summary>
        ///     Crée un objet capable de contrôler la validité d'un numéro IBAN.
        /// </summary>
        IFinanceUtils CreateIbanUtils();

        /// <summary>
        ///     Crée un objet capable de contrôler la validité d'un numéro de compte postal.
        /// </summary>
        IFinanceUtils CreatePostalAccountUtils();

        /// <summary>
        ///     Crée un objet capable de contrôler la validité d'une référence se trouvant dans une ligne de
        ///     communication ISR.
        /// </summary>
        IFinanceUtils CreateReferenceNumberUtils();
    }
}
