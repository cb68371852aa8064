/*
 * Immutable pair handed down through every validator: the payment type that selects which rules
 * apply, and the user config used for logging and message lookup.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal class ValidationConfig
    {
        public ValidationConfig(IUserConfig userConfig, PaymentTypes paymentType)
        {
            UserConfig = userConfig;
            PaymentType = paymentType;
        }

        public IUserConfig UserConfig { get; }
        public PaymentTypes PaymentType { get; }
    }
}
