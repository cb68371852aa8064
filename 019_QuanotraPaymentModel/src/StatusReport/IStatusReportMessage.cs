namespace Quanotra.Payment.Model.StatusReport
{
    /// <summary>
    /// One code and its text from a bank status report.
    /// </summary>
    public interface IStatusReportMessage
    {
        /// <summary>
        /// Informations supplémentaires.
        /// </summary>
        string Information { get; }

        /// <summary>
        /// Code d'erreur.
        /// </summary>
        string Code { get; }
    }
}
