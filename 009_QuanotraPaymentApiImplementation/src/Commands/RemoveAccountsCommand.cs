using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// This command, when sent to the api, removes all the given ibans from the Store
    /// </summary>
    internal sealed class RemoveAccountsCommand : Command
    {
        /// <summary>
        /// Constructor of the remove account infos
        /// </summary>
        public RemoveAccountsCommand(Guid identification, IUserConfig userConfig, IEnumerable<String> ibans) : base(identification, userConfig, CommandTypes.RemoveAccounts)
        {
            // The sequence is stored as given and is enumerated each time it is read.
            this.Ibans = ibans;
        }

        /// <summary>
        /// Checks the validity of the command
        /// </summary>
        public override void Check()
        {
            base.Check();
            // Only a null sequence is rejected; an empty one, or one containing null IBANs,
            // passes.
            if (this.Ibans == null)
            {
                throw new ArgumentNullException("Ibans");
            }
        }

        public IEnumerable<String> Ibans { get; }
    }
}
