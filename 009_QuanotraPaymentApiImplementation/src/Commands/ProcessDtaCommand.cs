/*
 * Signals a ProcessDta request; it holds nothing beyond the base command data, and Check only runs
 * the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class ProcessDtaCommand : Command
    {
        public ProcessDtaCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, Api.Commands.CommandTypes.ProcessDta)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
