/*
 * Stores statement reports as JSON files in a StatementReports folder of the store, one file per
 * report, named by its identification. Add, remove and delete-all wrap StoreException in an
 * EngineOperationException with a matching error code. Reads and existence checks let store errors
 * pass. Every id goes through the file-name check before it becomes a path.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Quanotra.Payment.Engine.Implementation.Statement
{
    internal class StatementReportEngine : Engine, Quanotra.Payment.Engine.Statement.IStatementReportEngine
    {
        public StatementReportEngine(IStore store) 
            : base(store) {}

        public override void Dispose() { }

        /// <summary>
        /// Returns only the ids actually written. A report whose file already exists is skipped and
        /// left out, so adding the same report twice returns its id once.
        /// </summary>
        public IEnumerable<String> AddStatementReports(IUserConfig config, params IStatementReport[] statementReports)
        {
            var result = new List<String>();
            var factory = Base.InterfaceProvider.Provide<IStatementReportFactory>();

            foreach (var statementReport in statementReports)
            {
                // Serialization happens before the try block, so an export failure is not wrapped
                // in EngineOperationException.
                var json = factory.ExportToJson(statementReport);
                try
                {
                    // An invalid identification makes GetPath throw EngineOperationException,
                    // which the StoreException handler does not catch. It propagates unchanged,
                    // and reports earlier in the array stay written.
                    if (!this.StatementReportExists(config, statementReport.Identification))
                    {
                        this.Store.WriteFile(
                            config, this.GetPath(config, statementReport.Identification), json.ToUTF8Bytes());

                        result.Add(statementReport.Identification);
                    }
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException($"Could not add the statement report with id {statementReport.Identification}", 
                        EngineOperationException.Errors.CouldNotAddStatementReport, ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Stops at the first failing id, and ids earlier in the array have already been removed by
        /// then.
        /// </summary>
        public void RemoveStatementReports(IUserConfig config, params String[] statementReportsIds)
        {
            foreach(var statementReportId in statementReportsIds)
            {
                try
                {
                    this.Store.RemoveFile(config, this.GetPath(config, statementReportId));
                }
                catch (StoreException ex)
                {
                    throw new EngineOperationException($"Could not remove the statement report with id {statementReportId}", 
                        EngineOperationException.Errors.CouldNotRemoveStatementReport, ex);
                }
            }
        }

        /// <summary>
        /// Removes the whole container folder in one store call, and on failure reuses the remove
        /// error code.
        /// </summary>
        public void DeleteAllStatementReports(IUserConfig config)
        {
            try
            {
                this.Store.DeleteFolder(config, this.GetContainerPath());
            }
            catch (StoreException ex)
            {
                throw new EngineOperationException($"Could not delete all statement reports",
                        EngineOperationException.Errors.CouldNotRemoveStatementReport, ex);
            }
        }

        public IStatementReport GetStatementReport(IUserConfig config, String statementReportId)
        {
            var factory = Base.InterfaceProvider.Provide<IStatementReportFactory>();
            var content = this.Store.GetFileContent(config, this.GetPath(config, statementReportId)).Content;
            return factory.CreateFromJson(content.ToUTF8String());
        }

        public bool StatementReportExists(IUserConfig config, String statementReportId)
        {
            return this.Store.FileDoesExist(config, this.GetPath(config, statementReportId));
        }

        /// <summary>
        /// Each file the store emits is deserialized as it arrives. A file that is not valid report
        /// JSON makes the selector throw, which ends the stream with an error.
        /// </summary>
        public IObservable<IStatementReport> GetStatementReports(IUserConfig config)
        {
            var factory = Base.InterfaceProvider.Provide<IStatementReportFactory>();
            return this.Store.GetAllFiles(config, this.GetContainerPath()).Select(file => factory.CreateFromJson(file.Content.ToUTF8String()));
        }

        /// <summary>
        /// Validates the id first: an empty name, or one containing a slash, backslash or colon,
        /// throws EngineOperationException.
        /// </summary>
        private String GetPath(IUserConfig config, String element)
        {
            StorageUtils.Instance.CheckFileName(config, element);
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { this.GetContainerPath(), element });
        }

        private String GetContainerPath()
        {
            return "StatementReports";
        }
    }
}
