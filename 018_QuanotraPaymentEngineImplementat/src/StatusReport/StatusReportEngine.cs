/*
 * Stores status reports as JSON files inside the folder of the payment order they belong to, under
 * Payments/Orders or Payments/Archive. Each file sits in a StatusReports subfolder and is named by
 * the payment identification. Writes go only to active orders, while reads and existence checks
 * can target either the active or the archived order. Store failures while adding are wrapped in
 * EngineOperationException, and reads let them pass.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Engine.Implementation.StatusReport
{
    internal class StatusReportEngine : Engine, Quanotra.Payment.Engine.StatusReport.IStatusReportEngine
    {
        public StatusReportEngine(IStore store) 
            : base(store) {}

        public override void Dispose() { }

        /// <summary>
        /// Reports whose order folder is not present under Orders are skipped without error.
        /// Nothing checks whether the report file itself already exists before writing.
        /// </summary>
        public void AddStatusReports(IUserConfig config, params IStatusReport[] statusReports)
        {
            var factory = Base.InterfaceProvider.Provide<IStatusReportFactory>();

            foreach (var statusReport in statusReports)
            {
                var json = factory.ExportToJson(statusReport);
                try
                {
                    // If PaymentIdentification fails the file-name check, GetPath throws
                    // EngineOperationException, and the StoreException handler does not catch it.
                    if (this.OrderExists(config, false, statusReport.OrderId))
                    {
                        this.Store.WriteFile(config, this.GetPath(config, false, statusReport.OrderId, statusReport.PaymentIdentification), json.ToUTF8Bytes());
                    }
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException($"Could not add the status report with id {statusReport.PaymentIdentification}", EngineOperationException.Errors.CouldNotAddStatusReport, ex);
                }
            }
        }

        public IStatusReport GetStatusReport(IUserConfig config, Boolean fromArchive, Guid orderId, String paymentId)
        {
            var factory = Base.InterfaceProvider.Provide<IStatusReportFactory>();
            var content = this.Store.GetFileContent(config, this.GetPath(config, fromArchive, orderId, paymentId)).Content;
            return factory.CreateFromJson(content.ToUTF8String());
        }

        /// <summary>
        /// Validates paymentId before checking, so an invalid id throws instead of returning false.
        /// </summary>
        public bool StatusReportExists(IUserConfig config, Boolean fromArchive, Guid orderId, String paymentId)
        {
            return this.Store.FileDoesExist(config, this.GetPath(config, fromArchive, orderId, paymentId));
        }


        /// <summary>
        /// Checks the order folder, not any report file inside it.
        /// </summary>
        private bool OrderExists(IUserConfig config, Boolean fromArchive, Guid orderId)
        {
            return this.Store.FolderDoesExist(config, this.GetOrderPath(config, fromArchive, orderId));
        }

        /// <summary>
        /// E.g. with fromArchive false, the parts joined are Payments, Orders, the 32-hex-digit
        /// order id, StatusReports and the payment id, using the file system's separator.
        /// </summary>
        private String GetPath(IUserConfig config, Boolean fromArchive, Guid orderId, String element)
        {
            StorageUtils.Instance.CheckFileName(config, element);

            var orderPath = this.GetOrderPath(config, fromArchive, orderId);
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { orderPath, this.GetStatusReportsContainerPath(), element });
        }

        private String GetOrderPath(IUserConfig config, Boolean fromArchive, Guid orderId)
        {
            // Format N gives the 32 hex digits with no hyphens or braces, so the folder name holds
            // no separators.
            var orderIdString = orderId.ToString("N");
            // fromArchive only chooses the parent folder; the layout below the order folder is the
            // same in both.
            var containerPath = fromArchive ? this.GetArchivePath() : this.GetOrdersPath();
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { containerPath, orderIdString });
        }

        private String GetArchivePath()
        {
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { this.GetContainerPath(), "Archive" });
        }

        private String GetOrdersPath()
        {
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { this.GetContainerPath(), "Orders" });
        }

        private String GetStatusReportsContainerPath()
        {
            return "StatusReports";
        }

        private String GetContainerPath()
        {
            return "Payments";
        }
    }
}
