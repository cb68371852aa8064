namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Informations de la banque.
    /// </summary>
    public interface IAccount
    {
        /// <summary>
        /// Iban (obligatoire si pas de compte postal).
        /// </summary>
        string Iban { get; }

        /// <summary>
        /// Ligne de code banquaire (ligne inférieure des bvr).
        /// </summary>
        string Codeline { get; }

        /// <summary>
        /// Numéro de compte postal (JJJJJJ-CC si pas d'iban).
        /// </summary>
        string Number { get; }
    }
}
