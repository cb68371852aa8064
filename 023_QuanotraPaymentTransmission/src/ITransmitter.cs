/*
 * Declares file operations that run with a user config and an existing login session: four
 * observable download streams of packets, file acknowledgement, payment file upload and logout.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Transmission.Login;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Transmission
{
  public interface ITransmitter
  {
    /// <summary>
    /// Each download returns an IObservable, so packets arrive as a stream, and archive defaults to
    /// false.
    /// </summary>
    IObservable<ITransmissionPacket> DownloadStatusReports(
      IUserConfig config,
      ILoginSession session,
      bool archive = false);

    IObservable<ITransmissionPacket> DownloadStatements(
      IUserConfig config,
      ILoginSession session,
      bool archive = false);

    IObservable<ITransmissionPacket> DownloadBvr(
      IUserConfig config,
      ILoginSession session,
      bool archive = false);

    IObservable<ITransmissionPacket> DownloadNotifications(
      IUserConfig config,
      ILoginSession session,
      bool archive = false);

    Task AckFile(
      IUserConfig config,
      ILoginSession session,
      string fileName,
      string fileId,
      CancellationToken token);

    /// <summary>
    /// Upload and logout report their outcome only as a bool.
    /// </summary>
    Task<bool> UploadPaymentFile(
      IUserConfig config,
      ILoginSession session,
      string label,
      IFile file,
      CancellationToken token);

    Task<bool> Logout(
      IUserConfig config,
      ILoginSession session,
      CancellationToken token);
  }
}
