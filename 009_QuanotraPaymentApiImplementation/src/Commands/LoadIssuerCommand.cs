using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// This command, when sent to the api, requests the loading of the issuer
    /// </summary>
    internal sealed class LoadIssuerCommand : Command
    {
        /// <summary>
        /// Constructor of the Load Issuer command
        /// </summary>
        public LoadIssuerCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, CommandTypes.LoadIssuer)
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
