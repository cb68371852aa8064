/*
 * Holds the id of a BVR entry to acknowledge under the AckBvr command type, and Check rejects the
 * command when that id is missing.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class AckBvrCommand : Command
    {
        public AckBvrCommand(Guid identification, IUserConfig userConfig, String bvrId) : base(identification, userConfig, Api.Commands.CommandTypes.AckBvr)
        {
            this.BvrId = bvrId;
        }
        public string BvrId
        {
            get;
        }

        public override void Check()
        {
            base.Check();

            // An empty id fails the same way as a null one.
            if (string.IsNullOrEmpty(this.BvrId))
            {
                throw new ArgumentNullException(nameof(this.BvrId));
            }
        }
    }
}
