/*
 * Asks for the status of one payment, identified by PaymentIdentification, under the
 * GetPaymentStatus command type; Check rejects the command when that identifier is missing.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GetPaymentStatusCommand : Command
    {
        public GetPaymentStatusCommand(Guid identification, IUserConfig userConfig, String paymentIdentification) : base(identification, userConfig, Api.Commands.CommandTypes.GetPaymentStatus)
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
            // Null and empty identifiers both raise ArgumentNullException, once the base check has
            // passed.
            if (string.IsNullOrEmpty(this.PaymentIdentification))
            {
                throw new ArgumentNullException(nameof(this.PaymentIdentification));
            }
        }
    }
}
