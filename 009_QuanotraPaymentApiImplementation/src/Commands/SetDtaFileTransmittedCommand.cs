/*
 * Names a DTA file to record as transmitted under the SetDtaFileTransmitted command type, and
 * Check refuses a command without a file name after the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class SetDtaFileTransmittedCommand : Command
    {
        public SetDtaFileTransmittedCommand(Guid identification, IUserConfig userConfig, String dtaFileName) : base(identification, userConfig, Api.Commands.CommandTypes.SetDtaFileTransmitted)
        {
            this.DtaFileName = dtaFileName;
        }

        public string DtaFileName
        {
            get;
        }

        public override void Check()
        {
            base.Check();

            // Empty names fail the same way as null ones.
            if (string.IsNullOrEmpty(this.DtaFileName))
            {
                throw new ArgumentNullException(nameof(this.DtaFileName));
            }
        }
    }
}
