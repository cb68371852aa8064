using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using System;
using System.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// This command, when sent to the api, sends the CompletedResponse and indicates to stop reading the requests from the front.
    /// </summary>
    internal sealed class SignalStreamEndCommand : Command
    {
        /// <summary>
        /// Constructor of the Signal Stream End command
        /// </summary>
        public SignalStreamEndCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, CommandTypes.SignalStreamEndCommand)
        {

        }

        /// <summary>
        /// Checks the validity of the command
        /// </summary>
        public override void Check()
        {

        }
    }
}
