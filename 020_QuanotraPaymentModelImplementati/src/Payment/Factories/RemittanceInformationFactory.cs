/*
 * Creates RemittanceInformation from exactly one of a free-text communication, a reference number
 * or a creditor reference.
 */
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class RemittanceInformationFactory : IRemittanceInformationFactory
    {
        public IRemittanceInformation CreateFromCommunication(string communication)
        {
            // Passed positionally as the first constructor parameter. The other two methods use
            // named arguments to reach later parameters and leave this first one unset.
            return new RemittanceInformation(communication);
        }

        public IRemittanceInformation CreateFromReferenceNumber(string referenceNumber)
        {
            return new RemittanceInformation(referenceNumber: referenceNumber);
        }

        public IRemittanceInformation CreateFromCreditorReference(string creditorReference)
        {
            return new RemittanceInformation(creditorReference: creditorReference);
        }
    }
}
