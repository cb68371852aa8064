/*
 * Routes each transmission call to the handler for the session's server destination. Every method
 * casts the session to LoginSession and reads Destination. For ServerDestinations.PostFinance it
 * hands the call to PostFinanceTransmitter.Instance with the session cast to
 * PostFinanceLoginSession; any other destination throws NotImplementedException. The four download
 * methods differ only in the FileTypes value they pass, and each returns the handler's observable
 * unchanged.
 */
namespace Quanotra.Payment.Transmission.Implementation
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Utils;
    using Quanotra.Payment.Base.Extensions;

    using Quanotra.Payment.Transmission.Login;
    using Quanotra.Payment.Transmission.Implementation.Login;

    using Quanotra.Payment.Transmission.Implementation.PostFinance;

    internal class Transmitter : ITransmitter
    {
        /// <summary>
        /// archive defaults to false and is forwarded as is; what it changes is decided by the
        /// handler.
        /// </summary>
        public IObservable<ITransmissionPacket> DownloadStatusReports
        (
            IUserConfig config,
            ILoginSession session,
            bool archive = false
        )
        {
            // A session that is not a LoginSession makes the cast null and throws
            // NullReferenceException here, before any routing.
            var destination = (session as LoginSession).Destination;

            // Destination is set by the session's constructor; PostFinanceLoginSession sets
            // ServerDestinations.PostFinance.
            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // FileTypes.StatusReport tells the handler which kind of file to fetch.
                    return PostFinanceTransmitter.Instance.DownloadFiles
                    (
                        config,
                        session as PostFinanceLoginSession,
                        FileTypes.StatusReport,
                        archive
                    );
                }
                // The exception is thrown synchronously, before any observable exists, so callers
                // see it at call time rather than through OnError.
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }

        public IObservable<ITransmissionPacket> DownloadStatements
        (
            IUserConfig config,
            ILoginSession session,
            bool archive = false
        )
        {
            var destination = (session as LoginSession).Destination;

            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // Identical to DownloadStatusReports except for FileTypes.Statement.
                    return PostFinanceTransmitter.Instance.DownloadFiles
                    (
                        config,
                        session as PostFinanceLoginSession,
                        FileTypes.Statement,
                        archive
                    );
                }
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }

        public IObservable<ITransmissionPacket> DownloadNotifications
        (
            IUserConfig config,
            ILoginSession session,
            bool archive = false
        )
        {
            var destination = (session as LoginSession).Destination;

            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // Same routing with FileTypes.Notification.
                    return PostFinanceTransmitter.Instance.DownloadFiles
                    (
                        config,
                        session as PostFinanceLoginSession,
                        FileTypes.Notification,
                        archive
                    );
                }
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }

        public IObservable<ITransmissionPacket> DownloadBvr
        (
            IUserConfig config,
            ILoginSession session,
            bool archive = false
        )
        {
            var destination = (session as LoginSession).Destination;

            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // Same routing with FileTypes.Bvr.
                    return PostFinanceTransmitter.Instance.DownloadFiles
                    (
                        config,
                        session as PostFinanceLoginSession,
                        FileTypes.Bvr,
                        archive
                    );
                }
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }

        /// <summary>
        /// Unlike the other methods, this one returns no value, so the case awaits the handler and
        /// then leaves the switch with break.
        /// </summary>
        public async Task AckFile(IUserConfig config, ILoginSession session, string fileName, string fileId, CancellationToken token)
        {
            var destination = (session as LoginSession).Destination;

            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // The file name, file id and cancellation token are forwarded unchanged.
                    await PostFinanceTransmitter.Instance.AckFile
                    (
                        config,
                        session as PostFinanceLoginSession,
                        fileName,
                        fileId,
                        token
                    );
                    break;
                }
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }

        public async Task<bool> UploadPaymentFile
        (
            IUserConfig config,
            ILoginSession session,
            string label,
            IFile file,
            CancellationToken token
        )
        {
            // Routing depends only on Destination, so a session from either login flow works here,
            // since both end in PostFinanceLoginSession.
            var destination = (session as LoginSession).Destination;

            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // The definition uses the file name as both identification and file name, with
                    // an empty type and format "5". The content bytes are decoded as UTF-8 text
                    // before being handed over, and the handler's boolean is returned as is.
                    return await PostFinanceTransmitter.Instance.UploadFile
                    (
                        config,
                        session as PostFinanceLoginSession,
                        label,
                        new FileDefinition(file.FileName, file.FileName, "", "5"),
                        file.Content.ToUTF8String(),
                        token
                    );
                }
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }

        public async Task<bool> Logout(IUserConfig config, ILoginSession session, CancellationToken token)
        {
            var destination = (session as LoginSession).Destination;

            switch (destination)
            {
                case ServerDestinations.PostFinance:
                {
                    // The handler's boolean is returned unchanged; the session object itself is
                    // not modified here.
                    return await PostFinanceTransmitter.Instance.Logout
                    (
                        config,
                        session as PostFinanceLoginSession,
                        token
                    );
                }
                default:
                {
                    throw new NotImplementedException("Six transmission");
                }
            }
        }
    }
}
