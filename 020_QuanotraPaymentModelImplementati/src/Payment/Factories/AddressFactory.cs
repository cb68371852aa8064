/*
 * Creates Address objects either from five structured fields or from one unstructured string. The
 * unstructured path passes only that named argument and leaves the structured fields to the
 * constructor's defaults.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class AddressFactory : IAddressFactory
    {
        public IAddress Create(string streetName, string buildingNumber, string postcode, string townName, string country)
        {
            return new Address(streetName, buildingNumber, postcode, townName, country);
        }

        public IAddress CreateUnstructured(string unstructured)
        {
            return new Address(unstructured: unstructured);
        }
    }
}
