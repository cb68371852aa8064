/*
 * Immutable ITransmissionPacket, the item type of the download observables that Transmitter
 * returns, holding a file id, the file and a progression value.
 */
namespace Quanotra.Payment.Transmission.Implementation
{
    using Quanotra.Payment.Base.Utils;

    internal class TransmissionPacket : ITransmissionPacket
    {
        public TransmissionPacket(string fileId, IFile file, double progression)
        {
            this.FileId = fileId;
            this.File = file;
            this.Progression = progression;
        }

        public string FileId { get; }
        public IFile File { get; }
        public double Progression { get; }
    }
}
