/*
 * Runs one command per call on a bill XML file, adding or removing that bill's debit record in a
 * per-day LSV+ text file kept in an "LSV+" subfolder next to the bill. The history in
 * LsvHistoryManager maps each text file's name to an ordered list of bill ids, so a bill's
 * position in that list is its record index in the file. Every change loads the history first,
 * updates the text file and the history together, then saves the history. Errors are caught and
 * returned inside the ResultSet rather than thrown to the caller.
 */
using Gardemex.Tools.Billing.Shared;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public sealed class LsvEngine : ServiceEngine
    {
        public LsvEngine(IWaitForm form)
          : base(form)
        {
        }

        public override void Execute(string[] args)
        {
            // The first argument is the command and the last is the bill path; with a single
            // argument both read the same string. An empty array throws here, outside the try
            // block.
            string command = args[0];
            string path = args.Last();
            this.resultSets.Add(LsvEngine.ProcessCommand(command, path));
        }

        private static ResultSet ProcessCommand(string cmd, string path)
        {
            try
            {
                // An unrecognised command does nothing and still yields a ResultSet with no
                // exception.
                switch (cmd)
                {
                    case "add-lsv+":
                        LsvEngine.AddLsvRecord(path);
                        break;
                    case "lsv+-sub":
                        LsvEngine.RemoveLsvRecord(path);
                        break;
                }
                return new ResultSet(path);
            }
            catch (BillingException ex)
            {
                // Billing errors are passed through as they are; any other exception is wrapped
                // below, keeping its message and inner exception.
                return new ResultSet(path)
                {
                    Exception = ex
                };
            }
            catch (System.Exception ex)
            {
                return new ResultSet(path)
                {
                    Exception = new UnknownException(ex.Message, ex)
                };
            }
        }

        private static void AddLsvRecord(string path)
        {
            // Extraction runs even in check mode, so XML validation errors still reach the
            // ResultSet; only the file writes are skipped.
            LsvConfig config = LsvExtractor.Extract(ServiceEngine.LoadXmlFile(path));
            if (!SystemSettings.CheckMode)
            {
                string directoryName = Path.GetDirectoryName(path);
                // The file name comes from the creation date (the current time at extraction) and
                // the sender id, so bills added on the same day with the same sender share one
                // file.
                string lsvFilePath = LsvEngine.GetLsvFilePath(config, directoryName);
                LsvFile lsvFile = new LsvFile(lsvFilePath);
                // The history must be loaded before InsertRecord, which reads and changes it, and
                // saved afterwards so it matches the text file just written.
                LsvHistoryManager.LoadFile(Path.GetDirectoryName(lsvFilePath));
                LsvEngine.InsertRecord(lsvFile, BaseExtractor.GetBillerIdFromFilePath(path), config);
                LsvHistoryManager.SaveFile(Path.GetDirectoryName(lsvFilePath));
            }
        }

        private static void RemoveLsvRecord(string path)
        {
            // Removal finds the file through the history rather than the date, because the bill
            // may have been added on an earlier day.
            string lsvFolder = LsvEngine.GetLsvFolder(Path.GetDirectoryName(path));
            if (SystemSettings.CheckMode)
                return;
            LsvHistoryManager.LoadFile(lsvFolder);
            string billId = BaseExtractor.GetBillerIdFromFilePath(path);
            LsvFile lsvFile = new LsvFile(LsvHistoryManager.GetFilePathFromBillId(lsvFolder, billId));
            // RemoveRecord reports true once the file holds no debit records, so the file is
            // deleted instead of being saved with only a total record.
            if (LsvEngine.RemoveRecord(lsvFile, billId))
                lsvFile.DeleteFile();
            else
                lsvFile.SaveFile();
            LsvHistoryManager.SaveFile(lsvFolder);
        }

        private static void InsertRecord(LsvFile lsvFile, string billId, LsvConfig config)
        {
            // There are three cases. If the bill was never recorded, its record is appended. If it
            // is already in this same file, its record is replaced in place. If it is in another
            // file (an earlier day or another sender), it is removed there and appended here.
            string billFilePath = LsvHistoryManager.GetFilePathFromBillId(Path.GetDirectoryName(lsvFile.FilePath), billId);
            if (string.IsNullOrEmpty(billFilePath))
            {
                LsvEngine.AppendNewRecord(lsvFile, config, billId);
            }
            else
            {
                if (billFilePath == lsvFile.FilePath)
                    LsvEngine.UpdateRecord(lsvFile, config, billId);
                else
                    LsvEngine.RemoveAndAppendNewRecord(lsvFile, billFilePath, config, billId);
            }
            lsvFile.SaveFile();
        }

        private static void AppendNewRecord(LsvFile lsvFile, LsvConfig config, string billId)
        {
            // The history entry and the record are appended together, so the new bill id's list
            // index equals the new record's index.
            LsvHistoryManager.AppendBillId(lsvFile.FilePath, billId);
            lsvFile.AppendRecord(config);
        }

        private static void UpdateRecord(LsvFile lsvFile, LsvConfig config, string billId)
        {
            // The bill's index in its history entry is the position of its record in the file.
            int billIdIndex = LsvHistoryManager.GetBillIdIndex(Path.GetDirectoryName(lsvFile.FilePath), billId);
            lsvFile.UpdateRecord(billIdIndex, config);
        }

        private static void RemoveAndAppendNewRecord(LsvFile lsvFile, string oldFilePath, LsvConfig config, string billId)
        {
            LsvFile oldFile = new LsvFile(oldFilePath);
            // Both files share the one loaded history. RemoveBillId drops the id from the old
            // file's entry before AppendBillId adds it under the new file name. The new file
            // itself is saved by InsertRecord.
            bool shouldDelete = LsvEngine.RemoveRecord(oldFile, billId);
            LsvEngine.AppendNewRecord(lsvFile, config, billId);
            if (shouldDelete)
                oldFile.DeleteFile();
            else
                oldFile.SaveFile();
        }

        private static bool RemoveRecord(LsvFile lsvFile, string billId)
        {
            // The history gives the index before removing the id; the same index is then removed
            // from the file, and later entries shift down in both, keeping them aligned.
            int index = LsvHistoryManager.RemoveBillId(Path.GetDirectoryName(lsvFile.FilePath), billId);
            return lsvFile.RemoveRecord(index);
        }

        private static string GetLsvFilePath(LsvConfig config, string folder)
        {
            string creationDate = config.LsvCreationDate.ToString("yyyy-MM-dd");
            // The name has the form "yyyy-MM-dd LSV+ <sender id>.txt".
            string fileName = string.Format("{0} {1} {2}.txt", creationDate, "LSV+", config.LsvSenderId);
            return Path.Combine(LsvEngine.GetLsvFolder(folder), fileName);
        }

        private static string GetLsvFolder(string folder) => Path.Combine(folder, "LSV+");
    }
}
