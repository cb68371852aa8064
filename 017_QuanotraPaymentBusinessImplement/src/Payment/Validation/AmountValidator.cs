/*
 * Validates an optional payment amount by joining two reports under the parent field name plus
 * Amount. The first report comes from CheckDoesExist on the raw value, and the second from range
 * and precision tests that run only when a value is present.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Implementation.Resources;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class AmountValidator
    {
        public static ValidationReport Validate(
            this decimal? amount,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting amount validation");
            var name = parentName.Add("Amount");
            return new ValidationReport
            (
                amount.CheckDoesExist(config, name),
                amount.ValidateOnNotNull(config, name)
            );
        }

        private static ValidationReport ValidateOnNotNull(this decimal? amount, ValidationConfig config, ValidationReportFieldName name)
        {
            if (amount != null)
            {
                // A present amount fails if it is below 0.01, above 999999999.99, or has more than
                // five decimal places, and all three cases use ErrorAmount. The scale sits in bits
                // 16 to 23 of decimal.GetBits element 3, which is byte 2 of BitConverter.GetBytes
                // on little-endian machines. The scale counts written digits, so 12.345678m (scale
                // 6) fails, and so does 1.000000m.
                if (amount < 0.01m
                    || amount > 999999999.99m
                    || BitConverter.GetBytes(decimal.GetBits(amount.Value)[3])[2] > 5)
                {
                    return new ValidationReport(new IValidationReportError[]
                    {
                        new ValidationReportError(
                            name.ToString(),
                            ResourcesProvider.GetValidationMsg(config.UserConfig, "ErrorAmount"))
                    });
                }
            }
            return ValidationReport.Empty;
        }
    }
}
