namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Etat de transmission d'un ordre.
    /// </summary>
    public enum TransmissionStates
    {
        /// <summary>
        /// Order not sent to the bank yet.
        /// </summary>
        Untransmitted,
        /// <summary>
        /// Order file handed to the bank by the user rather than sent by the tool.
        /// </summary>
        Manually,
        Automatically
    }
}
