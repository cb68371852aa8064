/*
 * Names the payments, by string identifications, to take back out of one order, typed as
 * CommandTypes.UnreleasePayments. UnreleasePaymentsCommandRunner reads both OrderId and
 * PaymentsIdentifications from it.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class UnreleasePaymentsCommand : Command
    {
        public UnreleasePaymentsCommand(Guid identification, IUserConfig userConfig, IEnumerable<string> paymentsIdentifications, Guid orderId) : base(identification, userConfig, CommandTypes.UnreleasePayments)
        {
            this.OrderId = orderId;
            this.PaymentsIdentifications = paymentsIdentifications;
        }

        /// <summary>
        /// A null identification sequence throws ArgumentNullException after base.Check; an empty
        /// one is accepted, and the runner then passes an empty array to the engine.
        /// </summary>
        public override void Check()
        {
            base.Check();

            if (this.PaymentsIdentifications == null)
            {
                throw new ArgumentNullException(nameof(this.PaymentsIdentifications));
            }

            if (this.OrderId == null)
            {
                throw new ArgumentNullException(nameof(this.OrderId));
            }
        }

        public IEnumerable<string> PaymentsIdentifications { get; }
        public Guid OrderId { get; }
    }
}
