/*
 * The serialised shape of history.json: one entry per LSV+ file name, holding its bill ids in
 * record order. Lookups return the first match or null, and FindBillIdIndex returns -1 when the id
 * is absent.
 */
using System.Collections.Generic;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public class LsvHistoryFile
    {
        public List<LsvHistoryFileEntry> Entries { get; set; }

        public LsvHistoryFile() =>
            this.Entries = new List<LsvHistoryFileEntry>();

        public LsvHistoryFileEntry FindEntryFromFileName(string fileName) =>
            this.Entries.Find((LsvHistoryFileEntry e) => e.FileName == fileName);

        /// <summary>
        /// This searches across all entries, so if a bill id appeared in two entries only the first
        /// would be found.
        /// </summary>
        public LsvHistoryFileEntry FindEntryFromBillId(string billId) =>
            this.Entries.Find((LsvHistoryFileEntry e) => e.BillIds.Contains(billId));
    }

    public class LsvHistoryFileEntry
    {
        public string FileName { get; set; }

        public List<string> BillIds { get; set; }

        public LsvHistoryFileEntry() =>
            this.BillIds = new List<string>();

        public int FindBillIdIndex(string billId) =>
            this.BillIds.FindIndex((string b) => b == billId);
    }
}
