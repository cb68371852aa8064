using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Payment;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// This command, when sent to the api, replaces the account info of the given iban
    /// </summary>
    internal sealed class ModifyAccountCommand : Command
    {
        /// <summary>
        /// Constructor of the modify account
        /// </summary>
        public ModifyAccountCommand(Guid identification, IUserConfig userConfig, String iban, IAccountInfo newAccountInfo) : base(identification, userConfig, CommandTypes.ModifyAccount)
        {
            // The IBAN is stored as given, with none of the uppercasing or space removal that the
            // import applies.
            this.Iban = iban;
            this.NewAccountInfo = newAccountInfo;
        }

        /// <summary>
        /// Checks the validity of the command
        /// </summary>
        public override void Check()
        {
            base.Check();
            // Both fields are required; only null is checked, not emptiness or format.
            if (this.Iban == null)
            {
                throw new ArgumentNullException("Iban");
            }
            if (this.NewAccountInfo == null)
            {
                throw new ArgumentNullException("NewAccountInfo");
            }
        }

        public String Iban { get; }
        public IAccountInfo NewAccountInfo { get; }
    }
}
