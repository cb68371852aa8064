namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les donneurs d'ordres et les bénéficiaires.
    /// </summary>
    public interface IParty
    {
        /// <summary>
        /// Same shape serves debtor, creditor, counterparty and statement owner.
        /// </summary>
        string Name { get; }

        IAddress Address { get; }

        /// <summary>
        /// Holds an IBAN, a reference-slip codeline or a postal number, according to the factory
        /// method used.
        /// </summary>
        IAccount Account { get; }

        /// <summary>
        /// Needed when the account alone does not identify the bank.
        /// </summary>
        IFinancialInstitution FinancialInstitution { get; }
    }
}
