/*
 * Builds IRemittanceInformation from exactly one of its three fields.
 */
namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IRemittanceInformationFactory
    {
        IRemittanceInformation CreateFromCommunication(string communication);

        IRemittanceInformation CreateFromReferenceNumber(string referenceNumber);

        IRemittanceInformation CreateFromCreditorReference(string creditorReference);
    }
}
