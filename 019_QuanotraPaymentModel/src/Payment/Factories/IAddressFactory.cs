/*
 * Builds an IAddress either from five structured parts or from one unstructured string.
 */
namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IAddressFactory
    {
        IAddress Create(string streetName, string buildingNumber, string postcode, string townName, string country);

        IAddress CreateUnstructured(string unstructured);
    }
}
