/*
 * Names a payment file to record as transmitted under the SetPaymentFileTransmitted command type,
 * and Check refuses a command without a file name after the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class SetPaymentFileTransmittedCommand : Command
    {
        public SetPaymentFileTransmittedCommand(Guid identification, IUserConfig userConfig, String paymentFileName) : base(identification, userConfig, Api.Commands.CommandTypes.SetPaymentFileTransmitted)
        {
            this.PaymentFileName = paymentFileName;
        }
        public string PaymentFileName
        {
            get;
        }
        public override void Check()
        {
            base.Check();

            // Null and empty names both raise ArgumentNullException.
            if (String.IsNullOrEmpty(this.PaymentFileName))
            {
                throw new ArgumentNullException(nameof(this.PaymentFileName));
            }
        }
    }
}
