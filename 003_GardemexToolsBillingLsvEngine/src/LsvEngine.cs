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

        /// <summary>
        /// The first argument is the command and the last is the invoice XML path; any arguments
        /// between are ignored.
        /// </summary>
        public override void Execute(string[] args)
        {
            string str1 = args[0];
            string str2 = ((IEnumerable<string>) args).Last<string>();
            this.resultSets.Add(LsvEngine.ProcessCommand(str1, str2));
        }

        /// <summary>
        /// Every failure becomes a ResultSet with an exception instead of propagating; an unknown
        /// command does nothing and reports success.
        /// </summary>
        private static ResultSet ProcessCommand(string cmd, string path)
        {
            try
            {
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
                return new ResultSet(path)
                {
                    Exception = (BillingException) ex
                };
            }
            catch (System.Exception ex)
            {
                return new ResultSet(path)
                {
                    Exception = (BillingException) new UnknownException(ex.Message, ex)
                };
            }
        }

        private static void AddLsvRecord(string path)
        {
            LsvConfig config = LsvExtractor.Extract(ServiceEngine.LoadXmlFile(path));
            // In check mode the invoice is only extracted and validated; no file is written.
            if (!SystemSettings.CheckMode)
            {
                string directoryName = Path.GetDirectoryName(path);
                string lsvFilePath = LsvEngine.GetLsvFilePath(config, directoryName);
                LsvFile lsvFile = new LsvFile(lsvFilePath);
                // History is loaded from the LSV+ folder so its file names match the LSV files
                // there.
                LsvHistoryManager.LoadFile(Path.GetDirectoryName(lsvFilePath));
                LsvEngine.InsertRecord(lsvFile, BaseExtractor.GetBillerIdFromFilePath(path), config);
                LsvHistoryManager.SaveFile(Path.GetDirectoryName(lsvFilePath));
            }
        }

        private static void RemoveLsvRecord(string path)
        {
            // The LSV+ folder sits beside the invoice XML, as in AddLsvRecord.
            string lsvFolder = LsvEngine.GetLsvFolder(Path.GetDirectoryName(path));
            if (SystemSettings.CheckMode)
                return;
            LsvHistoryManager.LoadFile(lsvFolder);
            string billerIdFromFilePath = BaseExtractor.GetBillerIdFromFilePath(path);
            // If the bill is in no file the path is empty, and the LsvFile starts with no records.
            LsvFile lsvFile = new LsvFile(LsvHistoryManager.GetFilePathFromBillId(lsvFolder, billerIdFromFilePath));
            // A file left with no debit records is deleted instead of being saved with only a
            // total record.
            if (LsvEngine.RemoveRecord(lsvFile, billerIdFromFilePath))
                lsvFile.DeleteFile();
            else
                lsvFile.SaveFile();
            LsvHistoryManager.SaveFile(lsvFolder);
        }

        private static void InsertRecord(LsvFile lsvFile, string billId, LsvConfig config)
        {
            string filePathFromBillId = LsvHistoryManager.GetFilePathFromBillId(Path.GetDirectoryName(lsvFile.FilePath), billId);
            if (string.IsNullOrEmpty(filePathFromBillId))
            {
                LsvEngine.AppendNewRecord(lsvFile, config, billId);
            }
            else
            {
                // Same file: replace the record in place. Different file, such as one from another
                // day or sender: move the record across.
                if (filePathFromBillId == lsvFile.FilePath)
                    LsvEngine.UpdateRecord(lsvFile, config, billId);
                else
                    LsvEngine.RemoveAndAppendNewRecord(lsvFile, filePathFromBillId, config, billId);
            }
            lsvFile.SaveFile();
        }

        private static void AppendNewRecord(LsvFile lsvFile, LsvConfig config, string billId)
        {
            LsvHistoryManager.AppendBillId(lsvFile.FilePath, billId);
            lsvFile.AppendRecord(config);
        }

        private static void UpdateRecord(LsvFile lsvFile, LsvConfig config, string billId)
        {
            int billIdIndex = LsvHistoryManager.GetBillIdIndex(Path.GetDirectoryName(lsvFile.FilePath), billId);
            lsvFile.UpdateRecord(billIdIndex, config);
        }

        private static void RemoveAndAppendNewRecord(LsvFile lsvFile1, string filePath2, LsvConfig config, string billId)
        {
            LsvFile lsvFile2 = new LsvFile(filePath2);
            // The record is removed from the old file before appending to the new one so the
            // history ends up with the id in one entry only.
            bool flag = LsvEngine.RemoveRecord(lsvFile2, billId);
            LsvEngine.AppendNewRecord(lsvFile1, config, billId);
            if (flag)
                lsvFile2.DeleteFile();
            else
                lsvFile2.SaveFile();
        }

        private static bool RemoveRecord(LsvFile lsvFile, string billId)
        {
            int index = LsvHistoryManager.RemoveBillId(Path.GetDirectoryName(lsvFile.FilePath), billId);
            return lsvFile.RemoveRecord(index);
        }

        /// <summary>
        /// One file per creation day and sender, for example "2024-03-05 LSV+ ABC12.txt".
        /// </summary>
        private static string GetLsvFilePath(LsvConfig config, string folder)
        {
            // The creation date is the time of extraction, so re-sending an invoice on a later day
            // moves its record to that day's file.
            string str = config.LsvCreationDate.ToString("yyyy-MM-dd");
            object[] objArray = new object[3]
            {
                (object) str,
                (object) "LSV+",
                (object) config.LsvSenderId
            };
            string filePath = string.Format("{0} {1} {2}.txt", objArray);
            return Path.Combine(LsvEngine.GetLsvFolder(folder), filePath);
        }

        private static string GetLsvFolder(string folder) => Path.Combine(folder, "LSV+");
    }
}
