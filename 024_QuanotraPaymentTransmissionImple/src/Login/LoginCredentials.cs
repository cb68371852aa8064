namespace Quanotra.Payment.Transmission.Implementation.Login
{
    /// <summary>
    /// Base of the concrete credentials, fixing the server they are meant for.
    /// </summary>
    internal abstract class LoginCredentials
    {
        protected LoginCredentials(ServerDestinations destination)
        {
            this.Destination = destination;
        }

        public ServerDestinations Destination { get; }
    }
}
