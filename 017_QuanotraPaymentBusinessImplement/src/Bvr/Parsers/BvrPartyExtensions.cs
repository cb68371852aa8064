/*
 * Converts postal addresses, financial institution identifications and cash accounts from the
 * camt.054 and camt.053 schema types into payment model objects through factories resolved from
 * InterfaceProvider. For each kind there is one overload per schema namespace, and the two
 * overloads of a pair follow the same steps. Every method returns null for null input. The
 * financial institution conversion calls the address conversion of its own namespace, so the same
 * address rules apply to nested addresses.
 */
using System;
using System.Linq;

using Quanotra.Payment.Base;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Bvr.Parsers
{
    static class BvrPartyExtensions
    {
        /// <summary>
        /// When AdrLine is present it takes precedence and the structured fields are ignored; the
        /// lines are joined with Environment.NewLine, so ["Street 1", "8000 Town"] becomes one
        /// two-line unstructured address.
        /// </summary>
        public static Model.Payment.IAddress ExtractAddress(
            this Resources.Camt054.V4.PostalAddress6 address)
        {
            if (address == null)
            {
                return null;
            }

            var addressFactory = InterfaceProvider.Provide<IAddressFactory>();

            if (address.AdrLine != null)
            {
                return addressFactory.CreateUnstructured(string.Join(Environment.NewLine, address.AdrLine));
            }

            var streetName = address.StrtNm;
            var houseNumber = address.BldgNb;
            var countryCode = address.Ctry;
            var town = address.TwnNm;
            var postalCode = address.PstCd;

            // The factory takes its arguments in the order street, house number, postal code,
            // town, country, which differs from the order in which they are read above.
            return addressFactory.Create(streetName, houseNumber, postalCode, town, countryCode);
        }

        /// <summary>
        /// Uses the same rules as the camt.054 overload: address lines take precedence, otherwise a
        /// structured address is built.
        /// </summary>
        public static Model.Payment.IAddress ExtractAddress(this Resources.Camt053.V4.PostalAddress6 address)
        {
            if (address == null)
            {
                return null;
            }

            var addressFactory = InterfaceProvider.Provide<IAddressFactory>();

            if (address.AdrLine != null)
            {
                return addressFactory.CreateUnstructured(string.Join(Environment.NewLine, address.AdrLine));
            }

            var streetName = address.StrtNm;
            var houseNumber = address.BldgNb;
            var countryCode = address.Ctry;
            var town = address.TwnNm;
            var postalCode = address.PstCd;

            return addressFactory.Create(streetName, houseNumber, postalCode, town, countryCode);
        }

        /// <summary>
        /// The branch name takes precedence over the institution name. The Othr identification is
        /// passed as the postal code, and the BIC is applied last through the fluent WithBic call.
        /// </summary>
        public static Model.Payment.IFinancialInstitution ExtractFinancialInstitution(
            this Resources.Camt054.V4.BranchAndFinancialInstitutionIdentification5 financialInstitution)
        {
            if (financialInstitution == null)
            {
                return null;
            }

            var financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

            var name = financialInstitution.BrnchId?.Nm ?? financialInstitution.FinInstnId?.Nm;
            var bic = financialInstitution.FinInstnId?.BICFI;
            // Resolves to the camt.054 address overload, so a nested AdrLine also takes precedence
            // here.
            var address = financialInstitution.FinInstnId?.PstlAdr?.ExtractAddress();
            var branchClearingSystem = financialInstitution.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;
            var clearingMemberId = financialInstitution.FinInstnId?.ClrSysMmbId?.MmbId;
            var postOffice = financialInstitution.FinInstnId?.Othr?.Id;

            return financialInstitutionFactory.CreateFromAll(
                    name,
                    address,
                    branchClearingSystem,
                    clearingMemberId)
                .WithPostalCode(postOffice)
                .WithBic(bic);
        }

        /// <summary>
        /// Follows the camt.054 overload, with the nested address going through the camt.053
        /// ExtractAddress.
        /// </summary>
        public static Model.Payment.IFinancialInstitution ExtractFinancialInstitution(
            this Resources.Camt053.V4.BranchAndFinancialInstitutionIdentification5 financialInstitution)
        {
            if (financialInstitution == null)
            {
                return null;
            }

            var financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

            var name = financialInstitution.BrnchId?.Nm ?? financialInstitution.FinInstnId?.Nm;
            var bic = financialInstitution.FinInstnId?.BICFI;
            var address = financialInstitution.FinInstnId?.PstlAdr?.ExtractAddress();
            var branchClearingSystem = financialInstitution.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;
            var clearingMemberId = financialInstitution.FinInstnId?.ClrSysMmbId?.MmbId;
            var postOffice = financialInstitution.FinInstnId?.Othr?.Id;

            return financialInstitutionFactory.CreateFromAll(
                    name,
                    address,
                    branchClearingSystem,
                    clearingMemberId)
                .WithPostalCode(postOffice)
                .WithBic(bic);
        }

        /// <summary>
        /// Id.Item holds one of two kinds of identification. A string is treated as an IBAN, a
        /// generic identification is treated as an account number through its Id, and any other
        /// content or a missing Item returns null.
        /// </summary>
        public static Model.Payment.IAccount ExtractAccount(this Resources.Camt054.V4.CashAccount24 account)
        {
            if (account == null)
            {
                return null;
            }

            var accountFactory = InterfaceProvider.Provide<IAccountFactory>();

            if (account.Id?.Item != null)
            {
                if (account.Id.Item is string)
                {
                    return accountFactory.CreateFromIban((string)account.Id.Item);
                }

                if (account.Id.Item is Resources.Camt054.V4.GenericAccountIdentification1)
                {
                    return accountFactory.CreateFromNumber((account.Id.Item as Resources.Camt054.V4.GenericAccountIdentification1).Id);
                }
            }

            return null;
        }

        /// <summary>
        /// Same branching as the camt.054 overload, applied to the camt.053 types.
        /// </summary>
        public static Model.Payment.IAccount ExtractAccount(this Resources.Camt053.V4.CashAccount24 account)
        {
            if (account == null)
            {
                return null;
            }

            var accountFactory = InterfaceProvider.Provide<IAccountFactory>();

            if (account.Id?.Item != null)
            {
                if (account.Id.Item is string)
                {
                    return accountFactory.CreateFromIban((string)account.Id.Item);
                }

                if (account.Id.Item is Resources.Camt053.V4.GenericAccountIdentification1)
                {
                    return accountFactory.CreateFromNumber((account.Id.Item as Resources.Camt053.V4.GenericAccountIdentification1).Id);
                }
            }

            return null;
        }
    }
}
