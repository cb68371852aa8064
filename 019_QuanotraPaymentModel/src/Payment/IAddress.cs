/*
 * Describes an address that is filled in one of two ways, matching IAddressFactory.Create or
 * IAddressFactory.CreateUnstructured.
 */
namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour l'addresse.
    /// </summary>
    public interface IAddress
    {
        string StreetName { get; }

        string BuildingNumber { get; }

        string Postcode { get; }

        string TownName { get; }

        string Country { get; }

        /// <summary>
        /// Holds the single string given to IAddressFactory.CreateUnstructured.
        /// </summary>
        string Unstructured { get; }
    }
}
