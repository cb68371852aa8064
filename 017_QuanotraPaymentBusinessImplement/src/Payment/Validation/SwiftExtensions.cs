/*
 * Checks that the text fields of payment model objects contain only characters accepted by
 * SwiftCharset, and collects any failures into a tree of validation reports. CheckSwiftFormat
 * tests one string and yields at most one error, labelled with the field's name path and a
 * localized message chosen through the user config. Each ValidateSwiftFormat overload passes every
 * field of its object to a check, extends the name with that field's name, and wraps the child
 * reports in one composite report. The institution overload nests the address overload and a
 * postal-account check. A null object or null string passes without error.
 */
using Quanotra.Payment.Business.Implementation.Resources;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class SwiftExtensions
    {
        /// <summary>
        /// A null string passes, so this checks only the characters of a value that is set, not
        /// whether the value is present.
        /// </summary>
        public static ValidationReport CheckSwiftFormat(this string element, ValidationConfig config, ValidationReportFieldName name)
        {
            if (element != null && !SwiftCharset.Instance.Match(element))
            {
                // The error's field name is name.ToString(), so it carries the whole path built by
                // the callers' Add calls, and the message is looked up under the key
                // ErrorSwiftFormat for config.UserConfig.
                return new ValidationReport(new IValidationReportError[]
                {
                    new ValidationReportError(name.ToString(), ResourcesProvider.GetValidationMsg(config.UserConfig, "ErrorSwiftFormat"))
                });
            }

            // An empty report has no errors, so callers can always combine the result without
            // null checks.
            return new ValidationReport();       
        }

        /// <summary>
        /// Each of the five address fields gets the parent name extended with its own field name,
        /// so an error on the town is reported under the given name plus TownName.
        /// </summary>
        public static ValidationReport ValidateSwiftFormat(this IAddress address, ValidationConfig config, ValidationReportFieldName name)
        {
            if (address != null)
            {
                return new ValidationReport(new IValidationReport[]
                {
                    address.StreetName.CheckSwiftFormat(config, name.Add("StreetName")),
                    address.BuildingNumber.CheckSwiftFormat(config, name.Add("BuildingNumber")),
                    address.Postcode.CheckSwiftFormat(config, name.Add("Postcode")),
                    address.TownName.CheckSwiftFormat(config, name.Add("TownName")),
                    address.Country.CheckSwiftFormat(config, name.Add("Country"))
                });
            }
            // A null object gives an error-free report, so a parent composite always receives a
            // child report to combine.
            return ValidationReport.Empty;
        }

        /// <summary>
        /// The Address and PostalAccount children are composite or delegated reports, so errors
        /// from those fields carry two name segments, for example Address then Postcode.
        /// </summary>
        public static ValidationReport ValidateSwiftFormat(this IFinancialInstitution financialInstitution, ValidationConfig config, ValidationReportFieldName name)
        {
            if (financialInstitution != null)
            {
                return new ValidationReport(new IValidationReport[]
                {
                    financialInstitution.Bic.CheckSwiftFormat(config, name.Add("Bic")),
                    financialInstitution.BankCode.CheckSwiftFormat(config, name.Add("BankCode")),
                    financialInstitution.BankCodeType.CheckSwiftFormat(config, name.Add("BankCodeType")),
                    financialInstitution.Name.CheckSwiftFormat(config, name.Add("Name")),
                    financialInstitution.Address.ValidateSwiftFormat(config, name.Add("Address")),
                    financialInstitution.PostalAccount.ValidatePostalAccountSwiftFormat(config, name.Add("PostalAccount")),
                });
            }
            return ValidationReport.Empty;
        }

        /// <summary>
        /// Codeline, Iban and Number are each checked on their own, and any of them may be null
        /// without causing an error.
        /// </summary>
        public static ValidationReport ValidateSwiftFormat(this IAccount account, ValidationConfig config, ValidationReportFieldName name)
        {
            if (account != null)
            {
                return new ValidationReport(new IValidationReport[]
                {
                    account.Codeline.CheckSwiftFormat(config, name.Add("Codeline")),
                    account.Iban.CheckSwiftFormat(config, name.Add("Iban")),
                    account.Number.CheckSwiftFormat(config, name.Add("Number"))
                });
            }
            return ValidationReport.Empty;
        }

        /// <summary>
        /// Communication, CreditorReference and ReferenceNumber are checked the same way as the
        /// account fields.
        /// </summary>
        public static ValidationReport ValidateSwiftFormat(this IRemittanceInformation remittanceInformation, ValidationConfig config, ValidationReportFieldName name)
        {
            if (remittanceInformation != null)
            {
                return new ValidationReport(new IValidationReport[]
                {
                    remittanceInformation.Communication.CheckSwiftFormat(config, name.Add("Communication")),
                    remittanceInformation.CreditorReference.CheckSwiftFormat(config, name.Add("CreditorReference")),
                    remittanceInformation.ReferenceNumber.CheckSwiftFormat(config, name.Add("ReferenceNumber"))
                });
            }
            return ValidationReport.Empty;
        }

        /// <summary>
        /// Postal accounts get only the Number check, unlike the public account overload, which
        /// also checks Codeline and Iban.
        /// </summary>
        private static ValidationReport ValidatePostalAccountSwiftFormat(this IAccount postalAccount, ValidationConfig config, ValidationReportFieldName name)
        {
            if (postalAccount != null)
            {
                // The single child report is returned directly rather than wrapped, so the name
                // path is the given name followed by Number.
                return postalAccount.Number.CheckSwiftFormat(config, name.Add("Number"));
            }
            return ValidationReport.Empty;
        }

    }
}
