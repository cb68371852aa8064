namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    /// <summary>
    /// The kinds of files listed and downloaded from the PostFinance server; the name is sent as
    /// the file type.
    /// </summary>
    internal enum FileTypes
    {
        StatusReport,
        Statement,
        Bvr,
        Notification
    }
}
