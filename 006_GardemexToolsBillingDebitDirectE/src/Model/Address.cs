/*
 * Immutable postal address that can hold structured parts and an unstructured form side by side.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    internal sealed class Address
    {
        public string StreetName { get; }
        public string BuildingNumber { get; }
        public string PostalBox { get; }
        public string Postcode { get; }
        public string TownName { get; }
        public string Country { get; }
        public string Unstructured { get; }

        /// <summary>
        /// The parameter order differs from the property order: postalBox comes last, after
        /// unstructured, so positional callers must follow this signature.
        /// </summary>
        public Address(string streetName, string buildingNumber, string postcode, string townName, string country, string unstructured, string postalBox)
        {
            StreetName = streetName;
            BuildingNumber = buildingNumber;
            Postcode = postcode;
            TownName = townName;
            Country = country;
            Unstructured = unstructured;
            PostalBox = postalBox;
        }
    }
}
