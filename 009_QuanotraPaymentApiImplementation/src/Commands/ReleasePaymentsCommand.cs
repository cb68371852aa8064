/*
 * Requests that a set of payments, identified by strings, be released for one order, typed as
 * CommandTypes.ReleasePayments. Check runs the base validation and then throws
 * ArgumentNullException when the identification sequence is null.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class ReleasePaymentsCommand : Command
    {
        /// <summary>
        /// The sequence is stored as passed without being enumerated; an empty sequence passes
        /// Check, since only null is rejected.
        /// </summary>
        public ReleasePaymentsCommand(Guid identification, IUserConfig userConfig, IEnumerable<string> paymentsIdentifications, Guid orderId) : base(identification, userConfig, CommandTypes.ReleasePayments)
        {
            this.PaymentsIdentifications = paymentsIdentifications;
            this.OrderId = orderId;
        }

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
