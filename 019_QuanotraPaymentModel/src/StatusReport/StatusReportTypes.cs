namespace Quanotra.Payment.Model.StatusReport
{
    /// <summary>
    /// Types de rapport de statut.
    /// </summary>
    public enum StatusReportTypes
    {
        /// <summary>
        /// Payment accepted by the bank.
        /// </summary>
        Accepted,
        Rejected,
        /// <summary>
        /// Bank accepted the payment after altering some of its fields.
        /// </summary>
        Changed
    }
}
