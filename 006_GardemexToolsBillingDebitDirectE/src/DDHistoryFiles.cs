/*
 * Keeps two JSON history files in a folder. The first maps each bill id to the direct-debit file
 * and order number that hold it. The second records which order numbers are in use for each due
 * date. Each manager keeps its loaded history in a static field, so LoadFile must run for a folder
 * before any lookup or change, and changes stay in memory until SaveFile writes them back.
 * DDHistoryManager walks from entries (one per file name) to orders to bill id lists, and removes
 * an order or entry once it is empty. DDOrderHistoryManager hands out the next order number per
 * due date and, once 99 is reached, reuses the first free number from 1 to 99.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

using Gardemex.Tools.Billing.Shared.Core;

namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    /// <summary>
    /// One order inside a history entry, holding its number and the bill ids placed in it in the
    /// order they were appended; a bill's position in BillIds is the index that GetBillIdIndex and
    /// RemoveBillId report.
    /// </summary>
    public class DDHistoryFileOrder
    {
        public int OrderNumber { get; set;  }
        public List<string> BillIds { get; set; }

        public DDHistoryFileOrder()
        {
            this.BillIds = new List<string>();
        }

        /// <summary>
        /// Uses List.FindIndex with string equality, so it returns the zero-based position of the
        /// first match, or -1 when the bill id is not in this order.
        /// </summary>
        public int FindBillIdIndex(string billId)
        {
            return this.BillIds.FindIndex(b => b == billId);
        }
    }

    public static class DDHistoryManager
    {
        /// <summary>
        /// Replaces the shared history, discarding any unsaved changes; when FileManager.Read
        /// yields null or an empty string, the history starts out with no entries.
        /// </summary>
        public static void LoadFile(string folder)
        {
            var content = FileManager.Read(GetHistoryFilePathFromFolder(folder));

            if (string.IsNullOrEmpty(content))
            {
                historyFile = new DDHistoryFile();
            }
            else
            {
                historyFile = serializer.Deserialize<DDHistoryFile>(content);
            }
        }

        /// <summary>
        /// Serializes whatever history is currently held, so LoadFile (or an earlier load) must
        /// have set it; the folder only picks where history.json is written.
        /// </summary>
        public static void SaveFile(string folder)
        {
            var content = serializer.Serialize(historyFile);
            FileManager.Write(GetHistoryFilePathFromFolder(folder), content);
        }

        /// <summary>
        /// Returns an empty string rather than null when no entry holds the bill id; the folder is
        /// only joined with the stored file name.
        /// </summary>
        public static string GetFilePathFromBillId(string folder, string billId)
        {
            var entry = historyFile.FindEntryFromBillId(billId);

            if (entry == null)
            {
                return "";
            }
            else
            {
                return System.IO.Path.Combine(folder, entry.FileName);
            }
        }

        /// <summary>
        /// Returns -1 when no order holds the bill id; the folder argument does not affect the
        /// result.
        /// </summary>
        public static int GetOrderNumberFromBillId(string folder, string billId)
        {
            var order = historyFile.FindOrderFromBillId(billId);

            if (order == null)
            {
                return -1;
            }
            else
            {
                return order.OrderNumber;
            }
        }

        /// <summary>
        /// Gives the bill's zero-based position within its order's BillIds, and expects the bill to
        /// be recorded in some order.
        /// </summary>
        public static int GetBillIdIndex(string folder, string billId)
        {
            var order = historyFile.FindOrderFromBillId(billId);

            return order.FindBillIdIndex(billId);
        }

        /// <summary>
        /// Entries are matched on file name alone, so the directory part of ddFilePath is not
        /// stored. Duplicates are not checked, so appending the same bill twice stores it twice.
        /// Example: appending "B1" under order 3 for ".../dd1.xml" with no entry for "dd1.xml" yet
        /// creates the entry dd1.xml, then order 3, then the list [B1].
        /// </summary>
        public static void AppendBillId(string ddFilePath, int orderNumber, string billId)
        {
            var fileFolder = System.IO.Path.GetDirectoryName(ddFilePath);
            var fileName = System.IO.Path.GetFileName(ddFilePath);

            var entry = historyFile.FindEntryFromFileName(fileName);

            if (entry == null)
            {
                entry = new DDHistoryFileEntry();

                entry.FileName = fileName;
                historyFile.Entries.Add(entry);

                var order = new DDHistoryFileOrder();

                order.OrderNumber = orderNumber;
                entry.Orders.Add(order);

                order.BillIds.Add(billId);
            }
            else
            {
                var order = entry.FindOrderFromOrderNumber(orderNumber);

                if (order == null)
                {
                    order = new DDHistoryFileOrder();

                    order.OrderNumber = orderNumber;
                    entry.Orders.Add(order);
                }

                order.BillIds.Add(billId);
            }
        }

        /// <summary>
        /// Returns the index the bill had before removal. The cleanup runs bottom-up: an order
        /// emptied by the removal is dropped from its entry, and an entry left with no orders is
        /// dropped from the history. The bill must be recorded.
        /// </summary>
        public static int RemoveBillId(string folder, string billId)
        {
            var entry = historyFile.FindEntryFromBillId(billId);
            var order = historyFile.FindOrderFromBillId(billId);

            var index = order.FindBillIdIndex(billId);
            order.BillIds.RemoveAt(index);

            if (order.BillIds.Count == 0)
            {
                entry.Orders.Remove(order);

                if (entry.Orders.Count == 0)
                {
                    historyFile.Entries.Remove(entry);
                }
            }

            return index;
        }
        /// <summary>
        /// Builds the history.json path inside the given folder.
        /// </summary>
        private static string GetHistoryFilePathFromFolder(string folder)
        {
            return System.IO.Path.Combine(folder, "history.json");
        }

        /// <summary>
        /// Shared by LoadFile and SaveFile of this manager; historyFile is the single in-memory
        /// history for the whole process.
        /// </summary>
        static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();
        static DDHistoryFile historyFile;
    }

    /// <summary>
    /// Serialized root of order_history.json, holding one entry per due date, where a due date is
    /// the integer that BaseExtractor.DateToInt produces.
    /// </summary>
    public class DDOrderHistoryFile
    {
        public List<DDOrderHistoryFileEntry> Entries { get;  set; }

        public DDOrderHistoryFile()
        {
            this.Entries = new List<DDOrderHistoryFileEntry>();
        }

        public DDOrderHistoryFileEntry FindEntryFromDueDate(int dueDate)
        {
            return this
                .Entries
                .Find(i => i.DueDate == dueDate);
        }

        /// <summary>
        /// Drops every entry whose due-date integer is below the one DateToInt gives for the
        /// current local time.
        /// </summary>
        public void RemoveOutdatedEntries()
        {
            var today = Shared.Xml.BaseExtractor.DateToInt(System.DateTime.Now);

            this
                .Entries
                .RemoveAll(e => e.DueDate < today);
        }

        /// <summary>
        /// List.Remove deletes only the first occurrence of the order number, and the entry is
        /// removed once no orders remain; an entry for dueDate must exist.
        /// </summary>
        public void RemoveOrder(int dueDate, int orderNumber)
        {
            var orderEntry = FindEntryFromDueDate(dueDate);
            orderEntry.Orders.Remove(orderNumber);

            if (orderEntry.Orders.Count == 0)
            {
                this.Entries.Remove(orderEntry);
            }
        }
    }

    /// <summary>
    /// Order numbers used on one due date. The public fields and parameterless constructor let
    /// JavaScriptSerializer create and fill it.
    /// </summary>
    public sealed class DDOrderHistoryFileEntry
    {
        public int DueDate;
        public List<int> Orders;

        public DDOrderHistoryFileEntry()
            : this(0, null)
        {
        }

        public DDOrderHistoryFileEntry(int dueDate, List<int> orders = null)
        {
            this.DueDate = dueDate;
            this.Orders = orders ?? new List<int>();
        }

        /// <summary>
        /// Returns 0 for an empty list so the max over all entries still works; for Orders [3, 7]
        /// it returns 7.
        /// </summary>
        public int GetMaxOrderNumber()
        {
            if (this.Orders.Count == 0) { return 0; }

            return this.Orders.Max();
        }
    }

    public class DDOrderHistoryManager
    {
        public static void LoadFile(string folder)
        {
            var content = FileManager.Read(GetHistoryFilePathFromFolder(folder));

            if (string.IsNullOrEmpty(content))
            {
                historyFile = new DDOrderHistoryFile();
            }
            else
            {
                historyFile = serializer.Deserialize<DDOrderHistoryFile>(content);
            }
        }

        public static void SaveFile(string folder)
        {
            var content = serializer.Serialize(historyFile);
            FileManager.Write(GetHistoryFilePathFromFolder(folder), content);
        }

        /// <summary>
        /// Prunes outdated entries first. If the DD file already has an order for this date, that
        /// number is reused and nothing is recorded. Otherwise a new number is added to the date's
        /// history entry, which lasts only until SaveFile is called.
        /// </summary>
        public static int GetOrderNumberFromDueDate(DDFile ddFile, DateTime dueDate)
        {
            var folder = System.IO.Path.GetDirectoryName(ddFile.FilePath);
            historyFile.RemoveOutdatedEntries();

            if (ddFile.OrderForDueDateExists(dueDate))
            {
                return ddFile.GetOrderNumberFromDueDate(dueDate);
            }
            else
            {
                var entry = HistoryEntryFromDueDate(historyFile, dueDate);
                var nextOrderNumber = GetNextOrderNumber(ddFile, historyFile, entry);

                entry.Orders.Add(nextOrderNumber);

                return nextOrderNumber;
            }
        }

        public static void RemoveOrder(int dueDate, int orderNumber)
        {
            historyFile.RemoveOrder(dueDate, orderNumber);
        }

        /// <summary>
        /// Finds the entry for the date's integer form, or creates it and adds it to the history so
        /// the caller can record into it.
        /// </summary>
        static DDOrderHistoryFileEntry HistoryEntryFromDueDate(DDOrderHistoryFile historyFile, DateTime date)
        {
            var dueDate = Gardemex.Tools.Billing.Shared.Xml.BaseExtractor.DateToInt(date);
            var entry = historyFile.FindEntryFromDueDate(dueDate);

            if (entry == null)
            {
                entry = new DDOrderHistoryFileEntry(dueDate);
                historyFile.Entries.Add(entry);
            }

            return entry;
        }

        /// <summary>
        /// HistoryEntryFromDueDate has already added an entry, so the Max over entries never sees
        /// an empty sequence. Example: entry maxima 5, 12 and 0 give 13. Once the highest number is
        /// exactly 99, it falls back to a scan for a free number instead.
        /// </summary>
        static int GetNextOrderNumber(DDFile ddFile, DDOrderHistoryFile historyFile, DDOrderHistoryFileEntry entry)
        {
            var maxOrderNumber = ( from e in historyFile.Entries select e.GetMaxOrderNumber() ).Max();

            if (maxOrderNumber == 99) { return FindFirstUnusedOrderNumber(ddFile, entry); }
            else { return maxOrderNumber + 1; }
        }

        /// <summary>
        /// Checks 1 to 99 against this date's entry and the DD file, so numbers used under other
        /// due dates may be picked again. Throws ProcessingException with a user message when all
        /// 99 are taken.
        /// </summary>
        static int FindFirstUnusedOrderNumber(DDFile ddFile, DDOrderHistoryFileEntry entry)
        {
            for (var i = 1; i < 100; i++)
            {
                if (!entry.Orders.Contains(i) && !ddFile.OrderNumberExists(i))
                {
                    return i;
                }
            }

            throw new Shared.Exception.ProcessingException(
                        "Cannot find unused order number for given date.",
                        Shared.Messages.UserMessages.NoUnusedOrderForDueDateMsg.Get()
                    );
        }

        /// <summary>
        /// Builds the order_history.json path inside the given folder.
        /// </summary>
        static string GetHistoryFilePathFromFolder(string folder)
        {
            return System.IO.Path.Combine(folder, "order_history.json");
        }

        /// <summary>
        /// historyFile is shared by every static method here and is null until LoadFile runs.
        /// </summary>
        static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();
        static DDOrderHistoryFile historyFile;
    }
}
