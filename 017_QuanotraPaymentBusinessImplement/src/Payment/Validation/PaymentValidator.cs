/*
 * Entry point that validates one atomic payment for a given payment type. The identification is
 * checked first and must be 1 to 35 characters. Otherwise PaymentValidationException with
 * InvalidPaymentIdentification is thrown outside the try, so it is not rewrapped. The remaining
 * checks return findings instead of throwing and are merged into one report tagged with the
 * identification. Any exception they raise becomes PaymentValidationException with InvalidPayment.
 */
using System;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Storage.Log;
using Quanotra.Payment.Base;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal sealed class PaymentValidator : IPaymentValidator
    {
        public IValidationReport Validate(IUserConfig config, PaymentTypes paymentType, IAtomicPayment payment)
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Validation - Starting validation");

            if(string.IsNullOrEmpty(payment.Identification) || payment.Identification.Length > 35)
            {
                throw new PaymentValidationException("The payment identification is invalid (bigger than 35 chars, null or empty)", PaymentValidationException.Errors.InvalidPaymentIdentification, null);
            }

            try
            {
                var validationConfig = new ValidationConfig(config, paymentType);

                // nameof yields "Payment", the root of every field path, giving names such as
                // "Payment.Debtor.Name".
                var name = new ValidationReportFieldName(nameof(Payment));

                // The explicit IValidationReport array selects the constructor that merges child
                // reports and keeps the identification. Each child validator builds its own path
                // below "Payment".
                return new ValidationReport(
                    payment.Identification,
                    new IValidationReport []
                    {
                        payment.Debtor.ValidateAsDebtor(validationConfig, name),
                        payment.Creditor.ValidateAsCreditor(validationConfig, name),
                        payment.ChargeBearer.Validate(validationConfig, name),
                        payment.RequestedExecutionDate.CheckDoesExist(validationConfig, name.Add(nameof(payment.RequestedExecutionDate))),
                        payment.Amount.Validate(validationConfig, name),
                        payment.Currency.ValidateAsCurrency(validationConfig, name),
                        payment.RemittanceInformation.Validate(validationConfig, name)
                    }
                );
            }
            catch(Exception ex)
            {
                throw new PaymentValidationException("An error has occurred during the payment validation", PaymentValidationException.Errors.InvalidPayment, ex);
            }
        }
    }
}
