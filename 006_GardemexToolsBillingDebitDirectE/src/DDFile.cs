/*
 * Holds one debit-direct file in memory as a list of orders, each made of a header record, its
 * transaction records and a total record, and writes it back out. The constructor reads the file
 * at once, and callers then append, update or remove transactions by order number and index.
 * Nothing reaches disk until SaveFile or DeleteFile is called. Every save rewrites the text lines
 * and regenerates the companion .xml file from the same object. Removals also keep
 * DDOrderHistoryManager in step by dropping orders that become empty.
 */
namespace Gardemex.Tools.Billing.DebitDirect.Engine
{ // ReSharper disable InconsistentNaming

    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Gardemex.Tools.Billing.DebitDirect.Engine.Conversion;
    using Gardemex.Tools.Billing.DebitDirect.Engine.Generation;
    using Gardemex.Tools.Billing.Shared.Core;
    using Gardemex.Tools.Billing.Shared.Exception;
    using Gardemex.Tools.Billing.Shared.Messages;

    #endregion Using directives

    public class DDFile
    {
        #region Constructors

        public DDFile(string filePath)
        {
            FilePath = filePath;
            // The file is read here, so every later call works on the lines as they were on disk
            // when the object was built.
            LoadFile();
        }

        #endregion Constructors

        #region Public methods

        public void SaveFile()
        {
            var lines = new List<string>();
            // Orders are written in list order, each as header, transactions, then total, which is
            // the sequence LoadFile expects when it splits the lines back into orders.
            Orders.ForEach(order => lines.AddRange(order.GetContentLines()));

            FileManager.WriteLines(FilePath, lines);

            // The XML file sits beside the text file with ".xml" appended to the full name, so
            // "x.dd" gives "x.dd.xml"; DeleteFile removes the same pair.
            var filename = Path.GetFileName(FilePath) + ".xml";
            var xmlPath = FilePath + ".xml";

            var isoConverter = new IsoConverter();
            // The XML is built from this object's current orders, so it must be generated after
            // the in-memory changes, as here, to match the text file just written.
            var xmlFile = FileGenerator.GenerateFile(isoConverter.Convert(this), filename);

            FileManager.Write(xmlPath, xmlFile.Raw(), Encoding.UTF8);
        }

        public void DeleteFile()
        {
            FileManager.Delete(FilePath);
            FileManager.Delete(FilePath + ".xml");
        }

        #region Transaction manipulation

        /// <summary>
        /// Rajoute une transaction a la fin
        /// </summary>
        public void AppendTransaction(int orderNumber, DDConfig config)
        {
            DDFileOrder order;

            // A transaction joins an existing order with the same number; otherwise a new empty
            // order is built from the config and added at the end of Orders.
            if (OrderNumberExists(orderNumber))
            {
                order = GetOrderFromNumber(orderNumber);
            }
            else
            {
                order = DDFileOrder.NewEmptyOrder(orderNumber, config);
                Orders.Add(order);
            }

            order.AppendTransaction(config);
        }

        /// <summary>
        /// Met a jour une transaction identifier par un index sur un order donne par son numero
        /// </summary>
        public void UpdateTransaction(int orderNumber, int index, DDConfig config)
        {
            var order = GetOrderFromNumber(orderNumber);
            order.UpdateTransaction(index, config);
        }

        /// <summary>
        /// Retire la transaction souhaitee
        /// Retourne true si le fichier doit etre efface
        /// </summary>
        public bool RemoveTransaction(int orderNumber, int index)
        {
            // Find returns the first order with this number. The index is the transaction's
            // zero-based position inside that order's records.
            var order = GetOrderFromNumber(orderNumber);

            // The order reports true once its last transaction is gone. The empty order is then
            // dropped here and from the order history, so it is neither written out nor found
            // again.
            if (order.RemoveTransaction(index))
            {
                Orders.Remove(order);
                DDOrderHistoryManager.RemoveOrder(order.DueDate, order.OrderNumber);
            }

            // True once no orders remain, which callers use to choose DeleteFile over SaveFile.
            return Orders.Count == 0;
        }

        #endregion Transaction manipulation

        #region Requests

        public bool OrderNumberExists(int orderNumber)
        {
            if (Orders.Count == 0)
            {
                return false;
            }

            return Orders.Where(order => order.OrderNumber == orderNumber).Any();
        }

        public bool OrderForDueDateExists(DateTime date)
        {
            // Due dates are compared as yyMMdd integers, the same form DDFileOrder.DueDate holds,
            // so the time of day plays no part.
            var dueDate = int.Parse(date.ToString("yyMMdd"), CultureInfo.InvariantCulture);

            if (Orders.Count == 0)
            {
                return false;
            }

            return Orders.Where(order => order.DueDate == dueDate).Any();
        }

        public int GetOrderNumberFromDueDate(DateTime date)
        {
            if (OrderForDueDateExists(date))
            {
                var dueDate = int.Parse(date.ToString("yyMMdd"), CultureInfo.InvariantCulture);

                return Orders.Find(order => order.DueDate == dueDate).OrderNumber;
            }
            else
            {
                // With no matching order the call fails instead of returning a default number, and
                // the user message shows the date as dd-MM-yyyy.
                throw new ProcessingException(
                    "No order number for the due date " + date.ToString("dd-MM-yyyy"),
                    UserMessages.NoOrderForDueDateMsg.Get(date.ToString("dd-MM-yyyy")));
            }
        }

        #endregion Requests

        #endregion Public methods

        #region Properties

        /// <summary>
        /// Chemin du fichier correspondant
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Listes des commandes de ce fichier
        /// </summary>
        public List<DDFileOrder> Orders { get; private set; }

        #endregion Properties

        #region Private methods

        private DDFileOrder GetOrderFromNumber(int orderNumber)
        {
            return Orders.Find(o => o.OrderNumber == orderNumber);
        }

        private void LoadFile()
        {
            var lines = FileManager.ReadLines(FilePath);
            Orders = new List<DDFileOrder>();
            // A null result from ReadLines leaves Orders as an empty list, not null, so a file
            // that has no lines starts with no orders.
            if (lines != null)
            {
                var contentLines = lines.ToList();

                while (contentLines.Count > 0)
                {
                    // Each call removes the lines it consumes from contentLines (one header, the
                    // run of transaction records and one total), so the loop ends once every line
                    // belongs to an order.
                    Orders.Add(DDFileOrder.NewOrderFromContentLines(contentLines));
                }
            }
        }

        #endregion Private methods
    }
}
