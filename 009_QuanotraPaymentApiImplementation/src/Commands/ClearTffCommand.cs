/*
 * Command with no payload beyond its identification and user config, typed ClearTff and tied to no
 * flux (FluxTypes.None).
 */
using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class ClearTffCommand
        : Command
    {
        public ClearTffCommand(Guid identification, IUserConfig userConfig) : base(
            identification,
            userConfig,
            Api.Commands.CommandTypes.ClearTff,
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
