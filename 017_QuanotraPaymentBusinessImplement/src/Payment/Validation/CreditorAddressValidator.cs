/*
 * Validates a creditor's address for the current payment type and returns its findings as one
 * ValidationReport rather than throwing. A null address gives an empty report; otherwise existence
 * rules, SWIFT character format and maximum lengths are checked independently and merged. Under
 * SEPA, street, building number, postcode and town draw warnings if present. Under other types,
 * street and building number draw warnings if missing, and ValidateOnNotSepa decides whether
 * postcode, town and country are errors or warnings.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal static class CreditorAddressValidator
    {
        public static ValidationReport Validate(
            this IAddress address,
            ValidationConfig config,
            ValidationReportFieldName parentName
        )
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config.UserConfig, "Business::Validation - Starting creditor address validation");

            // Nests every field under the parent path; a parent of "Payment.Creditor" gives paths
            // like "Payment.Creditor.Address.TownName".
            var name = parentName.Add("Address");

            if(address != null)
            {
                return new ValidationReport(
                    address.ValidateExistance(config, name),
                    address.ValidateSwiftFormat(config, name),
                    address.ValidateLength(config, name)
                );
            }

            return ValidationReport.Empty;
        }

        /// <summary>
        /// Limits are street 30, building number 5, postcode 10, town 25 and country 3 characters.
        /// Null fields pass, so a missing field is reported only by the existence checks. A
        /// 31-character street yields one error ending in ": 30".
        /// </summary>
        private static ValidationReport ValidateLength(
            this IAddress address,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            return new ValidationReport(
                address.StreetName.CheckMaxLength(30, config, name.Add(nameof(address.StreetName))),
                address.BuildingNumber.CheckMaxLength(5, config, name.Add(nameof(address.BuildingNumber))),
                address.Postcode.CheckMaxLength(10, config, name.Add(nameof(address.Postcode))),
                address.TownName.CheckMaxLength(25, config, name.Add(nameof(address.TownName))),
                address.Country.CheckMaxLength(3, config, name.Add(nameof(address.Country)))
            );
        }

        private static ValidationReport ValidateExistance(
            this IAddress address,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Only SepaPayment is singled out; every other payment type, including postal orders
            // and cheques, takes the default branch. Under SEPA the country is not checked for
            // existence.
            switch (config.PaymentType)
            {
                case PaymentTypes.SepaPayment:
                    return new ValidationReport(
                        address.StreetName.CheckShouldNotExist(config, name.Add(nameof(address.StreetName))),
                        address.BuildingNumber.CheckShouldNotExist(config, name.Add(nameof(address.BuildingNumber))),
                        address.Postcode.CheckShouldNotExist(config, name.Add(nameof(address.Postcode))),
                        address.TownName.CheckShouldNotExist(config, name.Add(nameof(address.TownName)))
                    );
                default:
                    return new ValidationReport(
                        address.StreetName.CheckShouldExist(config, name.Add(nameof(address.StreetName))),
                        address.BuildingNumber.CheckShouldExist(config, name.Add(nameof(address.BuildingNumber))),
                        address.ValidateOnNotSepa(config, name)
                    );
            }
        }

        private static ValidationReport ValidateOnNotSepa(
            this IAddress address,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Postal orders and cheques cannot be sent without postcode, town and
            // country, so these are errors; other types only warn.
            if (
                config.PaymentType == PaymentTypes.DomesticPostalOrderPayment
                || config.PaymentType == PaymentTypes.ChequePayment
            )
            {
                // A missing country yields one error here; ValidateOnDomesticPostal skips a null
                // country, so it adds nothing further in that case.
                return new ValidationReport(
                    address.Postcode.CheckDoesExist(config, name.Add(nameof(address.Postcode))),
                    address.TownName.CheckDoesExist(config, name.Add(nameof(address.TownName))),
                    address.Country.CheckDoesExist(config, name.Add(nameof(address.Country))),
                    address.Country.ValidateOnDomesticPostal(config, name)
                );
            }
            else
            {
                return new ValidationReport(
                    address.Postcode.CheckShouldExist(config, name.Add(nameof(address.Postcode))),
                    address.TownName.CheckShouldExist(config, name.Add(nameof(address.TownName))),
                    address.Country.CheckShouldExist(config, name.Add(nameof(address.Country)))
                );
            }
        }

        /// <summary>
        /// Extension on the country string. For cheques it returns an empty report, so cheques
        /// accept any country.
        /// </summary>
        private static ValidationReport ValidateOnDomesticPostal(
            this string country,
            ValidationConfig config,
            ValidationReportFieldName name
        )
        {
            // Only the postal order is limited to Swiss or Liechtenstein addresses.
            if (config.PaymentType == PaymentTypes.DomesticPostalOrderPayment)
            {
                // The match is exact and case sensitive: "LI" passes, while "li" or "DE" fails
                // with an error naming "CH,LI".
                return country.CheckEqual(config, name.Add(nameof(IAddress.Country)), "CH", "LI");
            }

            return ValidationReport.Empty;
        }
    }
}
