/*
 * Holds the id of an order to be marked as transmitted, typed as CommandTypes.SetOrderTransmitted;
 * the id is its only payload.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class SetOrderTransmittedCommand : Command
    {
        public SetOrderTransmittedCommand(Guid identification, IUserConfig userConfig, Guid orderId) : base(identification, userConfig, CommandTypes.SetOrderTransmitted)
        {
            this.OrderId = orderId;
        }

        /// <summary>
        /// Validation of the shared command data happens in base.Check.
        /// </summary>
        public override void Check()
        {
            base.Check();

            if (this.OrderId == null)
            {
                throw new ArgumentNullException(nameof(this.OrderId));
            }
        }

        public Guid OrderId { get; }
    }
}
