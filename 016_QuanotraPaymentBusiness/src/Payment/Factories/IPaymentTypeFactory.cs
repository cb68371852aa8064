/*
 * Contract that returns the given payment with type information added for the chosen payment type.
 */
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Factories
{
    public interface IPaymentTypeFactory
    {
        IAtomicPayment AddTypeInformation(PaymentTypes paymentType, IAtomicPayment payment);
    }
}
