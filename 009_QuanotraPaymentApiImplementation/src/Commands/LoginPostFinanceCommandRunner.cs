/*
 * Runs the first step of a PostFinance login: it builds credentials from the command, asks the
 * PostFinance signer for a challenge and publishes that challenge as an event addressed to the
 * command's Identification. The challenge is not kept by this runner; it is only forwarded in the
 * event. Any exception from the signer leaves Run before its log line.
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
    /// The <see cref="CommandRunner{T}"/> for <see cref="LoginPostFinanceCommand"/>.
    /// </summary>
    internal class LoginPostFinanceCommandRunner : CommandRunner<LoginPostFinanceCommand>
    {
        /// <inheritdocs />
        public override async Task Run()
        {
            // The log line is written only after LoginA has fully completed, so a failed login
            // phase never logs success.
            await this.LoginA()
                .ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - PostFinance login A correctly executed");
        }

        private async Task LoginA()
        {
            var signer = InterfaceProvider.Provide<IPostFinanceSigner>();
            // Each missing field of the command is passed as an empty string, so the factory never
            // receives null from this runner.
            var loginCredentials = InterfaceProvider.Provide<ILoginCredentialsFactory>().CreatePostFinanceCredentials(
                this.Command.EFinanceNumber ?? string.Empty,
                this.Command.User ?? string.Empty,
                this.Command.Password ?? string.Empty);

            // The command's cancellation token is passed through, so cancelling can interrupt the
            // network phase before any event is dispatched.
            var challenge = await signer.LoginPhase1(
                    this.Command.UserConfig,
                    loginCredentials,
                    this.Token)
                .ConfigureAwait(false);

            this.DispatchEvent(
                this.Command.Identification,
                new PostFinanceChallengeEvent(challenge),
                this.Command.UserConfig);
        }
    }
}
