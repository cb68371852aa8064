/*
 * Downloads one kind of server file (BVR, notification, statement or status report) through the
 * transmitter, stores the files and, unless disabled, acknowledges them on the server.
 * RetrieveServerFiles gathers packets from the observable chosen by DownloadFiles and reports
 * progress per packet. UpdateStore adds the files to the temporary files folder and commits.
 * AckFiles then acknowledges each file. Acknowledgement comes after the store update, so files are
 * committed before any acknowledgement is sent.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Transmission;
using Quanotra.Payment.Transmission.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.IO;
using Quanotra.Payment.Base;
using System.Collections.Concurrent;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class RetrieveServerFilesCommandRunner : CommandRunner<RetrieveServerFilesCommand>
    {
        public override async Task Run()
        {
            var files = await this.RetrieveServerFiles().ConfigureAwait(false);

            await this.UpdateStore(this.Command.FilesType, files).ConfigureAwait(false);
            // NoAck is nullable: null or false both lead to acknowledgement, and only an explicit
            // true skips it. Acknowledgement also runs when cancellation made UpdateStore return
            // early.
            if (this.Command.NoAck == null || !this.Command.NoAck.Value)
            {
                await this.AckFiles(files).ConfigureAwait(false);
            }
            Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Downloading of {this.Command.Type} files from server correctly executed");
        }

        private async Task<IEnumerable<ITransmissionPacket>> RetrieveServerFiles()
        {
            var files = new List<ITransmissionPacket>();
            try
            {
                await this.DownloadFiles()
                          .ForEachAsync(packet =>
                          {
                              files.Add(packet);
                              // Progression is multiplied by 100, so a packet with Progression
                              // 0.25 produces CompletionPercentageEvent(25).
                              this.DispatchEvent(this.Command.Identification, new CompletionPercentageEvent(packet.Progression * 100), this.Command.UserConfig);
                          })
                          .ConfigureAwait(false);
                return files;
            }
            catch (SessionExpiredException)
            {
                Logger.WriteLine(this.Command.UserConfig, "The session has expired");
                this.DispatchWarning(this.Command.Identification, this.Command.UserConfig, WarningCodes.SessionExpired, "The session has expired");
                // On an expired session, packets already collected are dropped and an empty list
                // is returned. No files are then stored or acknowledged, although Run still logs
                // success.
                return new List<ITransmissionPacket>();
            }
        }

        private IObservable<ITransmissionPacket> DownloadFiles()
        {
            var transmitter = InterfaceProvider.Provide<ITransmitter>();
            // An unset Archive flag is treated as false.
            var archive = this.Command.Archive.HasValue ? this.Command.Archive.Value : false;
            switch (this.Command.FilesType)
            {
                case ServerFiles.Bvr: return transmitter.DownloadBvr(this.Command.UserConfig, this.Command.Session, archive);
                case ServerFiles.Notification: return transmitter.DownloadNotifications(this.Command.UserConfig, this.Command.Session, archive);
                case ServerFiles.Statement: return transmitter.DownloadStatements(this.Command.UserConfig, this.Command.Session, archive);
                case ServerFiles.StatusReport: return transmitter.DownloadStatusReports(this.Command.UserConfig, this.Command.Session, archive);
                // This ArgumentException is not caught in RetrieveServerFiles, so an unsupported
                // type fails the whole command.
                default: throw new ArgumentException($"The file type {this.Command.FilesType} is not supported");
            }
        }

        private async Task UpdateStore(ServerFiles filesType, IEnumerable<ITransmissionPacket> files)
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            // Only each packet's File is stored. FileId stays on the packet for AckFiles.
            this.EngineProvider.Get<Engine.Tff.ITemporaryFilesFolder>().AddFiles(this.Command.UserConfig, files.Select(f => f.File).ToArray());
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, $"Retrieve {filesType} server files")
                                     .ConfigureAwait(false);
        }

        private async Task AckFiles(IEnumerable<ITransmissionPacket> files)
        {
            var transmitter = InterfaceProvider.Provide<ITransmitter>();
            foreach (var file in files)
            { 
                try
                {
                    // Each acknowledgement is awaited in turn, one file at a time.
                    await transmitter.AckFile(this.Command.UserConfig, this.Command.Session, file.File.FileName, file.FileId, this.Token);
                }
                catch (Exception)
                {
                    Logger.WriteLine(this.Command.UserConfig, $"Api::CommandProcessor - Could not ack file {file.File.FileName}");
                }
            }
        }
    }
}
