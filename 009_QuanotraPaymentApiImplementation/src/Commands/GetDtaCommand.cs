/*
 * Requests the received DTA files that GetDtaCommandRunner sends back; it adds no fields, and
 * Check defers to the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GetDtaCommand : Command
    {
        public GetDtaCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, Api.Commands.CommandTypes.GetDta)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
