namespace Quanotra.Payment.Transmission.Implementation.Login
{
    /// <summary>
    /// The bank server a session or credentials belong to.
    /// </summary>
    internal enum ServerDestinations
    {
        PostFinance
    }
}
