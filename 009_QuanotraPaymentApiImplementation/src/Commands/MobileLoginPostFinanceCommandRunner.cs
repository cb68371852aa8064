/*
 * Starts a PostFinance mobile login: it builds credentials from the command, calls only the
 * signer's first mobile phase and publishes the returned mobile session as an event for the
 * command's Identification. The session object is handed to the event as it is and is not stored
 * here. An exception from the signer propagates out of Run before the success line is logged.
 */
namespace Quanotra.Payment.Api.Implementation.Commands
{
    using System;
    using System.Threading.Tasks;
    using Quanotra.Payment.Api.Commands;
    using Quanotra.Payment.Api.Implementation.Responses;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Model;
    using Quanotra.Payment.Model.StatusReport;
    using Quanotra.Payment.Transmission;
    using Quanotra.Payment.Transmission.Login;
    using Quanotra.Payment.Transmission.PostFinance;

    /// <summary>
    /// The <see cref="CommandRunner{T}"/> for <see cref="MobileLoginPostFinanceCommand"/>.
    /// </summary>
    internal class MobileLoginPostFinanceCommandRunner : CommandRunner<MobileLoginPostFinanceCommand>
    {
        /// <inheritdocs />
        public override async Task Run()
        {
            await this.MobileLogin()
                .ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - PostFinance mobile login correctly executed");
        }

        private async Task MobileLogin()
        {
            var signer = InterfaceProvider.Provide<IPostFinanceSigner>();
            // Null fields of the command become empty strings, so the credentials factory never
            // receives null from this runner.
            var loginCredentials = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreatePostFinanceCredentials(
                this.Command.EFinanceNumber ?? string.Empty,
                this.Command.User ?? string.Empty,
                this.Command.Password ?? string.Empty);

            // The token lets the caller cancel the network call; if it throws, no event is
            // dispatched.
            var mobileSession = await signer.MobileLoginPhase1(
                    this.Command.UserConfig,
                    loginCredentials,
                    this.Token)
                .ConfigureAwait(false);

            // The event is tied to the command's Identification, and the mobile session travels
            // only inside it.
            this.DispatchEvent(
                this.Command.Identification,
                new MobileSessionEvent(mobileSession),
                this.Command.UserConfig);
        }
    }
}
