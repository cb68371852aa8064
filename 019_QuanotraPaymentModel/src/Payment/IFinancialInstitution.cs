namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les banques.
    /// </summary>
    public interface IFinancialInstitution
    {
        /// <summary>
        /// Associer un code postal.
        /// </summary>
        IFinancialInstitution WithPostalCode(string number);

        /// <summary>
        /// Associer un code bic.
        /// </summary>
        IFinancialInstitution WithBic(string bic);

        /// <summary>
        /// Nom de l'institution.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// adresse de l'institution.
        /// </summary>
        IAddress Address { get; }

        /// <summary>
        /// Bic (obligatoire si pas de compte postal ou bankCode).
        /// </summary>
        string Bic { get; }

        /// <summary>
        /// Code de la banque (obligatoire si pas de bic).
        /// </summary>
        string BankCodeType { get; }

        /// <summary>
        /// Value of the code whose kind is given by BankCodeType; the two are set together.
        /// </summary>
        string BankCode { get; }

        /// <summary>
        /// Postal account attached through WithPostalCode, used in place of a BIC or bank code.
        /// </summary>
        IAccount PostalAccount { get; }
    }
}
