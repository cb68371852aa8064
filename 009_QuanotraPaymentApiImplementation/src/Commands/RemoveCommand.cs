/*
 * Carries the identifier of a payment to remove under the Remove command type, and its Check runs
 * the base validation before requiring that identifier.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class RemoveCommand : Command
    {
        public RemoveCommand(Guid identification, IUserConfig userConfig, String paymentIdentification) : base(identification, userConfig, Api.Commands.CommandTypes.Remove)
        {
            this.PaymentIdentification = paymentIdentification;
        }
        public string PaymentIdentification
        {
            get;
        }

        public override void Check()
        {
            base.Check();

            // Null and empty strings both raise ArgumentNullException, while a whitespace-only
            // identifier still passes.
            if (string.IsNullOrEmpty(this.PaymentIdentification))
            {
                throw new ArgumentNullException(nameof(this.PaymentIdentification));
            }
        }
    }
}
