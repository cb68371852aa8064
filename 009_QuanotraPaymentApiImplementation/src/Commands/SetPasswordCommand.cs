using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Allows to set a password in an encrypted safe
    /// </summary>
    internal sealed class SetPasswordCommand : Command
    {
        /// <summary>
        /// Constructor of the Set Password Command
        /// </summary>
        public SetPasswordCommand(Guid identification, IUserConfig userConfig, String newPassword) : base(identification, userConfig, CommandTypes.SetPassword)
        {
            this.NewPassword = newPassword;
        }

        public override void Check()
        {
            // UserConfig is checked first.
            base.Check();
            // Only null is rejected; an empty string is accepted.
            if (this.NewPassword == null)
            {
                throw new ArgumentNullException("NewPassword");
            }
        }

        public String NewPassword { get; }
    }
}
