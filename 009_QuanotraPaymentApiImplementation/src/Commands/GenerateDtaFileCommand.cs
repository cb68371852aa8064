/*
 * Names the DTA file to generate under the GenerateDtaFile command type;
 * GenerateDtaFileCommandRunner reads DtaFileName from it to fetch and store that file.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GenerateDtaFileCommand : Command
    {
        public GenerateDtaFileCommand(Guid identification, IUserConfig userConfig, string dtaFileName) : base(identification, userConfig, Api.Commands.CommandTypes.GenerateDtaFile)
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

            // Null and empty names both raise ArgumentNullException.
            if (string.IsNullOrEmpty(this.DtaFileName))
            {
                throw new ArgumentNullException(nameof(this.DtaFileName));
            }
        }
    }
}
