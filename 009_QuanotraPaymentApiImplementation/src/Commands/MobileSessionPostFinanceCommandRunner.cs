/*
 * Runs the second phase of a PostFinance mobile login through the signer and reports the outcome
 * through dispatched warnings and events. A LoginException becomes an IncorrectPasscode warning,
 * and a SessionExpiredException becomes a SessionExpired warning. A returned session becomes a
 * LoginSessionEvent, and a null result becomes a UserConnectionTimeout warning. Other exceptions
 * propagate. Run writes its success log line after every handled outcome, including the warnings.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base;
using Quanotra.Payment.Transmission;
using Quanotra.Payment.Transmission.Exceptions;
using Quanotra.Payment.Transmission.Login;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class MobileSessionPostFinanceCommandRunner : CommandRunner<MobileSessionPostFinanceCommand>
    {
        public override async Task Run()
        {
            await this.MobileLogin().ConfigureAwait(false);
            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - PostFinance mobile login phase 2 correctly executed");
        }

        private async Task MobileLogin()
        {
            var postFinanceSigner = InterfaceProvider.Provide<IPostFinanceSigner>();
            ILoginSession session = null;
            try
            {
                session = await postFinanceSigner.MobileLoginPhase2(this.Command.UserConfig, this.Command.Session, this.Token).ConfigureAwait(false);
            }
            catch (LoginException)
            {
                Logger.WriteLine(this.Command.UserConfig, "The pin is incorrect");
                // The early return keeps the null-session branch below from also sending a timeout
                // warning, since session is still null here.
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.IncorrectPasscode, "The pin is incorrect");
                return;
            }
            catch (SessionExpiredException)
            {
                Logger.WriteLine(this.Command.UserConfig, "The session has expired");
                // The same early return applies: without it, this case would also dispatch a
                // UserConnectionTimeout warning.
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.SessionExpired, "The session has expired");
                return;
            }
            // A null result from MobileLoginPhase2 with no exception means the approval did not
            // come in time.
            if (session != null)
            {
                // The event carries the session returned by phase 2 back under the command's
                // identification.
                this.DispatchEvent(this.Command.Identification, new LoginSessionEvent(session), this.Command.UserConfig);
            } 
            else
            {
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.UserConnectionTimeout, "The PostFinance Mobile connection timeout has expired. Please try it again.");
            }
        }
    }
}
