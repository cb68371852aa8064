/*
 * Holds a postal address either as structured parts or as one unstructured text; all six values
 * default to null and are stored without checks.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class Address : IAddress {
        /// <summary>
        /// Named arguments let a caller fill only the structured fields or only the unstructured
        /// one, leaving the rest null.
        /// </summary>
        public Address(string streetName = null, string buildingNumber = null, string postcode = null, string townName = null, string country = null, string unstructured = null) {
            this.StreetName = streetName;
            this.BuildingNumber = buildingNumber;
            this.Postcode = postcode;
            this.TownName = townName;
            this.Country = country;
            this.Unstructured = unstructured;
        }

        public string StreetName { get; }

        public string BuildingNumber { get; }

        public string Postcode { get; }

        public string TownName { get; }

        public string Country { get; }

        public string Unstructured { get; }
    }
}
