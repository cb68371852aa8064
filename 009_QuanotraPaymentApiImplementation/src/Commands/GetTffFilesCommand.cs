/*
 * Command with no payload beyond its identification and user config, typed GetTffFiles and tied to
 * no flux (FluxTypes.None).
 */
using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GetTffFilesCommand
        : Command
    {
        public GetTffFilesCommand(Guid identification, IUserConfig userConfig) : base(
            identification,
            userConfig,
            Api.Commands.CommandTypes.GetTffFiles,
            Api.Responses.FluxTypes.None)
        {
        }

        /// <summary>
        /// Adds no checks of its own beyond the base Check.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
