namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Modes d'avis de débit.
    /// </summary>
    public enum AdviceModes
    {
        /// <summary>
        /// How the bank advises debits: none, one advice per payment, or a grouped advice with or
        /// without details.
        /// </summary>
        NoAdvice,
        SingleAdvice,
        CollectiveAdviceWithNoDetails,
        CollectiveAdviceWithDetails
    }
}
