/*
 * Generic presence checks on any value, each returning a report with one entry when its rule is
 * broken and an empty report otherwise. The "Does" checks produce errors and the "Should" checks
 * produce warnings. Message text is looked up by key from resources using the user config.
 * Presence means non-null only, so an empty string counts as existing.
 */
using Quanotra.Payment.Business.Payment.Validation;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class ExistanceExtensions
    {
        public static ValidationReport CheckDoesExist(this object element, ValidationConfig config, ValidationReportFieldName name)
        {
            // Because the parameter is object, a null DateTime? boxes to null and is caught here;
            // this is how a missing RequestedExecutionDate gets reported.
            if (element == null)
            {
                return new ValidationReport(
                    new ValidationReportError(
                        name.ToString(),
                        Resources.ResourcesProvider.GetValidationMsg(
                            config.UserConfig,
                            "ErrorDoesNotExist"))
                );
            }

            // A fresh empty report, which contributes nothing when merged into a parent report.
            return new ValidationReport();
        }

        public static ValidationReport CheckDoesNotExist(this object element, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element != null)
            {
                return new ValidationReport(
                    new ValidationReportError(
                        name.ToString(),
                        Resources.ResourcesProvider.GetValidationMsg(
                            config.UserConfig,
                            "ErrorDoesExist"))
                );
            }

            return new ValidationReport();
        }

        /// <summary>
        /// Used where absence is allowed but unusual, such as the street name of a creditor address
        /// outside SEPA.
        /// </summary>
        public static ValidationReport CheckShouldExist(this object element, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element == null)
            {
                return new ValidationReport(
                    new ValidationReportWarning(
                        name.ToString(),
                        Resources.ResourcesProvider.GetValidationMsg(
                            config.UserConfig,
                            "WarningShouldExist"))
                );
            }

            return new ValidationReport();
        }

        public static ValidationReport CheckShouldNotExist(this object element, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element != null)
            {
                return new ValidationReport(
                    new ValidationReportWarning(
                        name.ToString(),
                        Resources.ResourcesProvider.GetValidationMsg(
                            config.UserConfig,
                            "WarningShouldNotExist"))
                );
            }

            return new ValidationReport();
        }
    }
}
