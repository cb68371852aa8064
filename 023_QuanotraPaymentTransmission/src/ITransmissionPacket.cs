/*
 * Describes one downloaded item: its identifier, its file content and a progress value.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Transmission
{
  public interface ITransmissionPacket
  {
    string FileId { get; }
    IFile File { get; }
    double Progression { get; }
  }
}
