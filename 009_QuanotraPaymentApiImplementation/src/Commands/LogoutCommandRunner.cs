/*
 * Ends the command's session through the transmitter, passing the cancellation token. An expired
 * session counts as already logged out: SessionExpiredException is logged and swallowed, so Run
 * still writes its success line. Any other exception propagates out of Run.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base;
using Quanotra.Payment.Transmission;
using Quanotra.Payment.Transmission.Login;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class LogoutCommandRunner : CommandRunner<LogoutCommand>
    {
        public override async Task Run()
        {
            await this.Logout().ConfigureAwait(false);
            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Logout correctly executed");
        }

        private async Task Logout()
        {
            try
            {
                await InterfaceProvider.Provide<ITransmitter>().Logout(this.Command.UserConfig, this.Command.Session, this.Token).ConfigureAwait(false);
            }
            catch (Quanotra.Payment.Transmission.Exceptions.SessionExpiredException)
            {
                // Only a log entry is written here. No SessionExpired warning is dispatched,
                // unlike the mobile login and file retrieval runners.
                Logger.WriteLine(this.Command.UserConfig, "The session has expired");
            }
        }
    }
}
