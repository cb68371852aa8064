/*
 * Registers one instance each of the login credentials factory, the login session factory, the
 * transmitter, the signer and the two JSON factories with InterfaceProvider. Initialize must run
 * before any code resolves these interfaces. The signer and the transmitter reach their helpers
 * through static Instance properties rather than through this registry.
 */
namespace Quanotra.Payment.Transmission.Implementation
{
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Transmission.Login;
    using Quanotra.Payment.Transmission.Implementation.Login;
    using Quanotra.Payment.Transmission.Implementation.PostFinance;

    public static class TransmissionInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<ILoginCredentialsFactory>(new LoginCredentialsFactory());
            InterfaceProvider.Register<ILoginSessionFactory>(new LoginSessionFactory());
            InterfaceProvider.Register<ITransmitter>(new Transmitter());
            InterfaceProvider.Register<IPostFinanceSigner>(new PostFinanceSigner());
            InterfaceProvider.Register<Quanotra.Payment.Transmission.PostFinance.IPostFinanceLoginChallengeFactory>(new PostFinanceLoginChallengeFactory());
            InterfaceProvider.Register<Quanotra.Payment.Transmission.PostFinance.IPostFinanceMobileSessionFactory>(new PostFinanceMobileSessionFactory());
        }
    }
}
