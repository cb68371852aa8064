/*
 * String checks for length and allowed values, each returning a one-error report when the rule
 * fails and an empty report otherwise. Every check passes a null string, leaving absence to the
 * existence checks. A message is the resource text for the error key, a colon, then the limit or
 * the allowed values.
 */
using System;
using System.Globalization;
using System.Linq;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class StringExtensions
    {
        public static ValidationReport CheckMaxLength(this string element, int maxLength, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element != null && element.Length > maxLength)
            {
                return GenerateErrorMessage("ErrorLengthExceeded", maxLength, config, name);
            }

            return new ValidationReport();
        }

        /// <summary>
        /// For example, length 2 rejects "C" and "CHE" but passes null.
        /// </summary>
        public static ValidationReport CheckExactLength(this string element, int length, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element != null && element.Length != length)
            {
                return GenerateErrorMessage("ErrorLengthDifferent", length, config, name);
            }

            return new ValidationReport();
        }

        public static ValidationReport CheckMinLength(this string element, int minLength, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element != null && element.Length < minLength)
            {
                return GenerateErrorMessage("ErrorLengthNotReached", minLength, config, name);
            }

            return new ValidationReport();
        }

        /// <summary>
        /// The comparison is ordinal and case sensitive. With possibilities "CH" and "LI", "DE"
        /// fails and the message ends in ": CH,LI". With no possibilities, every non-null string
        /// fails.
        /// </summary>
        public static ValidationReport CheckEqual(this string element, ValidationConfig config, ValidationReportFieldName name, params string[] possibilities)
        {
            if (element != null && !possibilities.Contains(element))
            {
                return GenerateErrorMessage("ErrorNotEqual", string.Join(",", possibilities), config, name);
            }

            return new ValidationReport();
        }

        /// <summary>
        /// The inverse check: a value in the list fails, and an empty list lets every string pass.
        /// </summary>
        public static ValidationReport CheckNotEqual(this string element, ValidationConfig config, ValidationReportFieldName name, params string[] possibilities)
        {
            if (element != null && possibilities.Contains(element))
            {
                return GenerateErrorMessage("ErrorEqual", string.Join(",", possibilities), config, name);
            }

            return new ValidationReport();
        }

        /// <summary>
        /// Generic, so integer limits and joined value lists share one formatter. Invariant culture
        /// keeps the text independent of the thread culture.
        /// </summary>
        private static ValidationReport GenerateErrorMessage<T>(string errorMsg, T value, ValidationConfig config, ValidationReportFieldName name)
        {
            return new ValidationReport(
                new ValidationReportError(
                    name.ToString(),
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}: {1}",
                        Resources.ResourcesProvider.GetValidationMsg(
                            config.UserConfig,
                            errorMsg),
                        value
                    )
                )
            );
        }
    }
}
