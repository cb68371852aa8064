/*
 * Signals a ProcessBvr request; it holds nothing beyond the base command data, and Check only runs
 * the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class ProcessBvrCommand : Command
    {
        public ProcessBvrCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, Api.Commands.CommandTypes.ProcessBvr)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
