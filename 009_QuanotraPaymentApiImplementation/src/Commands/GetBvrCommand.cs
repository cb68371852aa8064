/*
 * Requests the BVR entries that GetBvrCommandRunner sends back; it adds no fields, and Check
 * defers entirely to the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GetBvrCommand : Command
    {
        public GetBvrCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, Api.Commands.CommandTypes.GetBvr)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
