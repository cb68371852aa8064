/*
 * Keeps one loaded history in static state shared by every caller. LoadFile must run before any
 * other method, and SaveFile writes whatever is currently loaded to "history.json" in the given
 * folder. Lookups go through the loaded LsvHistoryFile. The remove method returns the removed
 * index so LsvFile can drop the matching record.
 */
using Gardemex.Tools.Billing.Shared.Core;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public static class LsvHistoryManager
    {
        private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        private static LsvHistoryFile historyFile;

        public static void LoadFile(string folder)
        {
            // Empty or null content starts a fresh, empty history instead of deserialising.
            string json = FileManager.Read(LsvHistoryManager.GetHistoryFilePathFromFolder(folder), null);
            LsvHistoryManager.historyFile = string.IsNullOrEmpty(json) ? new LsvHistoryFile() : LsvHistoryManager.serializer.Deserialize<LsvHistoryFile>(json);
        }

        public static void SaveFile(string folder) => FileManager.Write(LsvHistoryManager.GetHistoryFilePathFromFolder(folder), LsvHistoryManager.serializer.Serialize(LsvHistoryManager.historyFile), null);

        public static string GetFilePathFromBillId(string folder, string billId)
        {
            LsvHistoryFileEntry historyFileEntry = LsvHistoryManager.historyFile.FindEntryFromBillId(billId);
            // An unknown bill yields "" rather than null, which InsertRecord tests with
            // IsNullOrEmpty.
            if (historyFileEntry == null)
                return "";
            return Path.Combine(folder, historyFileEntry.FileName);
        }

        public static int GetBillIdIndex(string folder, string billId) => LsvHistoryManager.historyFile.FindEntryFromBillId(billId).FindBillIdIndex(billId);

        public static void AppendBillId(string lsvFilePath, string billId)
        {
            Path.GetDirectoryName(lsvFilePath);
            string fileName = Path.GetFileName(lsvFilePath);
            // Entries are keyed by bare file name, since the history sits in the same folder as
            // the files it lists.
            LsvHistoryFileEntry historyFileEntry = LsvHistoryManager.historyFile.FindEntryFromFileName(fileName);
            if (historyFileEntry == null)
            {
                historyFileEntry = new LsvHistoryFileEntry()
                {
                    FileName = fileName
                };
                LsvHistoryManager.historyFile.Entries.Add(historyFileEntry);
            }
            // Duplicates are not checked here; InsertRecord consults the history first, so a known
            // bill takes the update or move path instead.
            historyFileEntry.BillIds.Add(billId);
        }

        public static int RemoveBillId(string folder, string billId)
        {
            LsvHistoryFileEntry historyFileEntry = LsvHistoryManager.historyFile.FindEntryFromBillId(billId);
            int index = historyFileEntry.FindBillIdIndex(billId);
            historyFileEntry.BillIds.RemoveAt(index);
            // An entry left with no ids is dropped, matching the deletion of its emptied text
            // file.
            if (historyFileEntry.BillIds.Count == 0)
                LsvHistoryManager.historyFile.Entries.Remove(historyFileEntry);
            // The index from before removal is returned so the caller removes the record at that
            // same position.
            return index;
        }

        private static string GetHistoryFilePathFromFolder(string folder) => Path.Combine(folder, "history.json");
    }
}
