/*
 * Carries the identifier of a payment to unrelease under the Unrelease command type, and its Check
 * runs the base validation before requiring that identifier.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class UnreleaseCommand : Command
    {
        public UnreleaseCommand(Guid identification, IUserConfig userConfig, String paymentIdentification) : base(identification, userConfig, Api.Commands.CommandTypes.Unrelease)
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
            // identifier passes.
            if (string.IsNullOrEmpty(this.PaymentIdentification))
            {
                throw new ArgumentNullException(nameof(this.PaymentIdentification));
            }
        }
    }
}
