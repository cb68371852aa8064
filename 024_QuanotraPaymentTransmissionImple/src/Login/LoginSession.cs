namespace Quanotra.Payment.Transmission.Implementation.Login
{
    /// <summary>
    /// Base of the concrete sessions; Transmitter switches on its destination.
    /// </summary>
    internal abstract class LoginSession
    {
        protected LoginSession(ServerDestinations destination)
        {
            this.Destination = destination;
        }

        public ServerDestinations Destination { get; }
    }
}
