/*
 * Wraps a payment to add, together with its payment type, under the Add command type; Check runs
 * the base validation first and then rejects a null payment.
 */
using System;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class AddCommand : Command
    {
        public AddCommand(Guid identification, IUserConfig userConfig, PaymentTypes paymentType, IAtomicPayment payment) : base(identification, userConfig, Api.Commands.CommandTypes.Add)
        {
            this.PaymentType = paymentType;
            this.Payment = payment;
        }

        public PaymentTypes PaymentType
        {
            get;
        }

        public IAtomicPayment Payment
        {
            get;
        }

        public override void Check()
        {
            base.Check();

            // Only the payment is validated; PaymentType is an enum value passed through without
            // any range check.
            if (this.Payment == null)
            {
                throw new ArgumentNullException(nameof(this.Payment));
            }
        }
    }
}
