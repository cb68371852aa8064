/*
 * Contract that checks one atomic payment against the given payment type and returns a report.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Payment.Validation
{
    public interface IPaymentValidator
    {
        IValidationReport Validate
            (IUserConfig config, PaymentTypes paymentType, IAtomicPayment payment);
    }
}
