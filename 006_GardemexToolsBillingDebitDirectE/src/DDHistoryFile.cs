/*
 * Models the bill history as a list of entries, each named by a file name and holding orders that
 * list bill ids. It answers lookups by file name, order number or bill id. Every lookup uses
 * List.Find, so it returns the first match in list order, or null when none matches. A bill id
 * listed in two entries or orders therefore resolves to the first one.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    #region Using directives

    using System.Collections.Generic;

    #endregion Using directives

    /// <summary>
    /// Represente un fichier dans l'historique des transactions
    /// </summary>
    public class DDHistoryFile
    {
        #region Constructors

        public DDHistoryFile()
        {
            Entries = new List<DDHistoryFileEntry>();
        }

        #endregion Constructors

        #region Public methodes

        public DDHistoryFileEntry FindEntryFromFileName(string fileName)
        {
            return Entries.Find(e => e.FileName == fileName);
        }

        public DDHistoryFileEntry FindEntryFromBillId(string billId)
        {
            // An entry matches when any of its orders lists the bill id, so the search walks each
            // entry's orders until one hits.
            return Entries.Find(e => e.FindOrderFromBillId(billId) != null);
        }

        public DDHistoryFileOrder FindOrderFromBillId(string billId)
        {
            // It returns null when no entry holds the bill.
            DDHistoryFileEntry entry = FindEntryFromBillId(billId);
            // The order lookup is repeated on the found entry because FindEntryFromBillId returns
            // only the entry, not the order inside it that matched.
            return entry == null ? null : entry.FindOrderFromBillId(billId);
        }

        #endregion Public methodes

        #region Properties

        /// <summary>
        /// Entreer des fichiers
        /// </summary>
        public List<DDHistoryFileEntry> Entries { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// Represente une entree du fichier
    /// </summary>
    public class DDHistoryFileEntry
    {
        #region Constructors

        public DDHistoryFileEntry()
        {
            Orders = new List<DDHistoryFileOrder>();
        }

        #endregion Constructors

        #region Public methodes

        public DDHistoryFileOrder FindOrderFromOrderNumber(int orderNumber)
        {
            return Orders.Find(o => o.OrderNumber == orderNumber);
        }

        public DDHistoryFileOrder FindOrderFromBillId(string billId)
        {
            return Orders.Find(o => o.BillIds.Contains(billId));
        }

        #endregion Public methodes

        #region Properties

        /// <summary>
        /// Nom du fichier
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Liste des transactions
        /// </summary>
        public List<DDHistoryFileOrder> Orders { get; set; }

        #endregion Properties
    }
}
