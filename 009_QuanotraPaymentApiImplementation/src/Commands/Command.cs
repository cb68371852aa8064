/*
 * Base of the concrete commands. The constructor fixes the identification, user config, command
 * type and flux type, which are read-only afterwards. Check rejects only a null user config, and
 * subclasses can add their own checks or replace it.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Flux defaults to None, so only subclasses that pass a flux type get event accumulation in
    /// CommandProcessor.
    /// </summary>
    internal abstract class Command : ICommand
    {
        public Command(Guid identification, IUserConfig userConfig, CommandTypes type, FluxTypes flux = FluxTypes.None)
        {
            this.Identification = identification;
            this.UserConfig = userConfig;
            this.Type = type;
            this.Flux = flux;
        }

        /// <summary>
        /// CommandProcessor calls this before anything runs, and whatever it throws becomes an
        /// error response.
        /// </summary>
        public virtual void Check()
        {
            if (this.UserConfig == null)
            {
                throw new ArgumentNullException("UserConfig");
            }
        }

        public Guid Identification { get; }
        public IUserConfig UserConfig { get; }
        public CommandTypes Type { get; }
        public FluxTypes Flux { get; }
    }
}
