namespace Quanotra.Payment.Model.Account
{
    /// <summary>
    /// Interface pour les informations du compte bancaire.
    /// </summary>
    public interface IAccountInfo
    {
        /// <summary>
        /// Identifies the account; the order info refers to a debtor account by this IBAN.
        /// </summary>
        string Iban { get; }

        string Title { get; }

        string Description { get; }

        /// <summary>
        /// Selects how files reach the bank; PostFinanceCredentials only matters for the
        /// PostFinance modes.
        /// </summary>
        TransmissionModes TransmissionMode { get; }

        string AccountingAccount { get; }

        /// <summary>
        /// Folder where generated payment files are written for this account.
        /// </summary>
        string FileOutputPath { get; }

        /// <summary>
        /// Folder from which bank responses for this account are read.
        /// </summary>
        string FileInputPath { get; }

        /// <summary>
        /// May be absent when the transmission mode is Manual.
        /// </summary>
        IPostFinanceCredentials PostFinanceCredentials { get; }
    }

    /// <summary>
    /// Interface pour les identifiants de connexion PostFinance.
    /// </summary>
    public interface IPostFinanceCredentials
    {
        string EFinanceNumber { get; }

        string User { get; }

        string Password { get; }
    }

    /// <summary>
    /// Modes de transmissions.
    /// </summary>
    public enum TransmissionModes
    {
        /// <summary>
        /// Files are handed to the bank by the user, and no credentials are needed.
        /// </summary>
        Manual,
        PostFinanceEFinance,
        PostFinanceMobileId
    }
}
