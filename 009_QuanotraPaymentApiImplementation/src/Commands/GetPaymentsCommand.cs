/*
 * Carries a PaymentStatuses value with a GetPayments request, passed unchanged from the
 * constructor.
 */
using System;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Queues;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GetPaymentsCommand : Command
    {
        public GetPaymentsCommand(Guid identification, IUserConfig userConfig, PaymentStatuses paymentStatus) : base(identification, userConfig, Api.Commands.CommandTypes.GetPayments)
        {
            this.PaymentStatus = paymentStatus;
        }
        public PaymentStatuses PaymentStatus
        {
            get;
        }

        /// <summary>
        /// The status enum is not range-checked, so validation here is exactly that of the base
        /// command.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
