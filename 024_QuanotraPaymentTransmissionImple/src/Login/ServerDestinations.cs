namespace Quanotra.Payment.Transmission.Implementation.Login
{
    /// <summary>
    /// The bank server a session or credentials belong to. Transmitter handles PostFinance only.
    /// </summary>
    internal enum ServerDestinations
    {
        PostFinance,
        Six
    }
}
