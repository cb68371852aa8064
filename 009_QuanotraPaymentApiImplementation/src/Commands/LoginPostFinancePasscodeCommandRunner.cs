/*
 * Completes the PostFinance login by sending the challenge and the user's passcode to the signer,
 * then publishes the returned session as an event for the command's Identification. A
 * LoginException and a SessionExpiredException are each turned into a warning with its own code
 * instead of an exception. In those two cases the method ends normally, so Run still writes its
 * log line. Any other exception propagates to the caller.
 */
namespace Quanotra.Payment.Api.Implementation.Commands
{
    using System;
    using System.Threading.Tasks;
    using Quanotra.Payment.Api.Commands;
    using Quanotra.Payment.Api.Implementation.Commands.Helpers;
    using Quanotra.Payment.Api.Implementation.Responses;
    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Model;
    using Quanotra.Payment.Model.StatusReport;
    using Quanotra.Payment.Transmission;
    using Quanotra.Payment.Transmission.Exceptions;
    using Quanotra.Payment.Transmission.Login;

    /// <summary>
    /// The <see cref="CommandRunner{T}"/> for <see cref="LoginPostFinancePasscodeCommand"/>.
    /// </summary>
    internal class LoginPostFinancePasscodeCommandRunner : CommandRunner<LoginPostFinancePasscodeCommand>
    {
        /// <inheritdocs />
        public override async Task Run()
        {
            await this.LoginB()
                .ConfigureAwait(false);

            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - PostFinance login B correctly executed");
        }

        private async Task LoginB()
        {
            var signer = InterfaceProvider.Provide<IPostFinanceSigner>();

            try
            {
                // Challenge and Passcode go to the signer exactly as the command holds them;
                // unlike the first login step, no null substitution is done here.
                var session = await signer.LoginPhase2(
                        this.Command.UserConfig,
                        this.Command.Challenge,
                        this.Command.Passcode,
                        this.Token)
                    .ConfigureAwait(false);

                // This is reached only when LoginPhase2 returns, so for one command the caller
                // receives either a session event or one of the two warnings below, never both.
                this.DispatchEvent(
                    this.Command.Identification,
                    new LoginSessionEvent(session),
                    this.Command.UserConfig);
            }
            catch (LoginException)
            {
                // A LoginException is reported as IncorrectPasscode, with the same text written to
                // the log and carried by the warning.
                Logger.WriteLine(this.Command.UserConfig, "The passcode is incorrect");
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, Quanotra.Payment.Api.Responses.Codes.WarningCodes.IncorrectPasscode, "The passcode is incorrect");
            }
            catch (SessionExpiredException)
            {
                Logger.WriteLine(this.Command.UserConfig, "The session has expired");
                // An expired session gets its own warning code, so the caller can tell it apart
                // from a wrong passcode.
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, Quanotra.Payment.Api.Responses.Codes.WarningCodes.SessionExpired, "The session has expired");
            }
        }
    }
}
