namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    #region Using directives

    using System;
    using System.IO;
    using System.Linq;

    using Gardemex.Tools.Billing.DebitDirect.Engine.Conversion;
    using Gardemex.Tools.Billing.DebitDirect.Engine.Generation;
    using Gardemex.Tools.Billing.Shared;
    using Gardemex.Tools.Billing.Shared.Core;
    using Gardemex.Tools.Billing.Shared.Exception;
    using Gardemex.Tools.Billing.Shared.Xml;

    #endregion Using directives

    public class DDEngine : ServiceEngine
    {
        #region Constructors

        public DDEngine(IWaitForm form)
            : base(form)
        {
        }

        #endregion Constructors

        /// <summary>
        /// The first argument is the command and the last is the invoice path. Both are read
        /// without a length check, so an empty array throws here, outside the error handling of
        /// ProcessCommand.
        /// </summary>
        public override void Execute(string[] args)
        {
            var command = args[0];
            var path = args.Last();

            resultSets.Add(ProcessCommand(command, path));
        }

        /// <summary>
        /// Reconnait le type de transaction a effectuer et la lance en consequence
        /// </summary>
        private static ResultSet ProcessCommand(string cmd, string path)
        {
            // Every failure becomes a ResultSet instead of propagating. A BillingException is kept
            // as is, and anything else is wrapped in UnknownException.
            try
            {
                switch (cmd)
                {
                    // Any command other than these two is silently accepted and still returns a
                    // successful ResultSet.
                    case "add-dd":
                        AddDDTransaction(path);
                        break;

                    case "dd-sub":
                        RemoveDDTransaction(path);
                        break;
                }

                return new ResultSet(path);
            }
            catch (BillingException e)
            {
                return new ResultSet(path) { Exception = e };
            }
            catch (Exception e)
            {
                return new ResultSet(path) { Exception = new UnknownException(e.Message, e) };
            }
        }

        /// <summary>
        /// Rajoute une transaction qui s'est produite entre le virement precedent et celui en cours
        /// </summary>
        private static void AddDDTransaction(string path)
        {
            // Extration des informations de configuration necessaires
            var config = DDExtractor.Extract(LoadXmlFile(path));

            // In check mode only the extraction and its validation run, and no file or history is
            // touched.
            if (!SystemSettings.CheckMode)
            {
                // Recuperation de l'historique des factures
                var ddFolder = Path.GetDirectoryName(path);
                // The file name carries today's date and the sender id, so each run day and each
                // sender get their own order file.
                var ddPath = GetDebitDirectFilePath(config, ddFolder);

                var ddFile = new DDFile(ddPath);
                // Both histories are loaded from the order file's folder before any change and are
                // saved after the change, so every step in between sees the same state.
                DDOrderHistoryManager.LoadFile(Path.GetDirectoryName(ddPath));
                DDHistoryManager.LoadFile(Path.GetDirectoryName(ddPath));

                // Insertion de la transaction
                InsertTransaction(ddFile, BaseExtractor.GetBillerIdFromFilePath(path), config);

                // On sauvegarde l'historique
                DDHistoryManager.SaveFile(Path.GetDirectoryName(ddPath));
                // The save order is the reverse of the load order. The bill history is written
                // first, then the order history.
                DDOrderHistoryManager.SaveFile(Path.GetDirectoryName(ddPath));
            }
        }

        /// <summary>
        /// Retire une transaction qui a ete credite lors du dernier virement
        /// </summary>
        private static void RemoveDDTransaction(string path)
        {
            // The invoice's folder is the parent, so the histories live in its "Debit Direct"
            // subfolder.
            var ddFolder = GetDebitDirectFolder(Path.GetDirectoryName(path));

            if (SystemSettings.CheckMode)
            {
                return;
            }

            DDOrderHistoryManager.LoadFile(ddFolder);
            DDHistoryManager.LoadFile(ddFolder);

            var billId = BaseExtractor.GetBillerIdFromFilePath(path);
            // The order file is found through the history rather than by date, because the invoice
            // may sit in a file from an earlier day.
            var ddFile = new DDFile(DDHistoryManager.GetFilePathFromBillId(ddFolder, billId));

            // On retire la transaction et on sauvegarde si le ficher n'est pas vide
            if (RemoveTransaction(ddFile, billId))
            {
                // The last order in the file was emptied, so the file and its XML export are
                // deleted instead of being written empty.
                ddFile.DeleteFile();
            }
            else
            {
                ddFile.SaveFile();
            }

            DDHistoryManager.SaveFile(ddFolder);
            DDOrderHistoryManager.SaveFile(ddFolder);
        }

        /// <summary>
        /// There are three cases: the bill is new, it is already in this same file, or it is in
        /// another file. A bill is moved by removing it first and appending it second, so the
        /// history never lists it twice.
        /// </summary>
        private static void InsertTransaction(DDFile ddFile, string billId, DDConfig config)
        {
            var folder = Path.GetDirectoryName(ddFile.FilePath);
            var billFilePath = DDHistoryManager.GetFilePathFromBillId(folder, billId);

            // Si cette facture n'a pas echeance dans cette batch
            if (string.IsNullOrEmpty(billFilePath))
            {
                var orderNumber = DDOrderHistoryManager.GetOrderNumberFromDueDate(ddFile, config.DDDueDate);
                AppendNewTransaction(ddFile, orderNumber, config, billId);
                ddFile.SaveFile();
            }
            else
            {
                // Only if it is the same file can the record be updated in place, and only while
                // the due date still maps to the same order.
                if (billFilePath == ddFile.FilePath) // Si l'ancienne facture avait la meme date que la nouvelle
                {
                    var orderNumber = DDOrderHistoryManager.GetOrderNumberFromDueDate(ddFile, config.DDDueDate);

                    if (orderNumber == DDHistoryManager.GetOrderNumberFromBillId(folder, billId)) // Si l'ancienne facture etait dans la meme commande
                    {
                        UpdateTransaction(ddFile, orderNumber, config, billId);
                        ddFile.SaveFile();
                    }
                    else // Sinon on retire l'ancienne transaction est on ajoute la nouvelle
                    {
                        // Removing first keeps the history indices consistent before the new entry
                        // is appended. The file is then always saved, since it holds the
                        // transaction just appended.
                        RemoveTransaction(ddFile, billId);
                        AppendNewTransaction(ddFile, orderNumber, config, billId);

                        ddFile.SaveFile();
                    }
                }
                else
                {
                    // The old file is loaded separately. It is saved or deleted independently of
                    // the current file, which is always saved.
                    var oldFile = new DDFile(billFilePath);
                    var shouldDelete = RemoveTransaction(oldFile, billId);

                    var orderNumber = DDOrderHistoryManager.GetOrderNumberFromDueDate(ddFile, config.DDDueDate);
                    AppendNewTransaction(ddFile, orderNumber, config, billId);

                    if (shouldDelete)
                    {
                        oldFile.DeleteFile();
                    }
                    else
                    {
                        oldFile.SaveFile();
                    }

                    ddFile.SaveFile();
                }
            }
        }

        /// <summary>
        /// Rajoute une transaction a la fin
        /// </summary>
        private static void AppendNewTransaction(DDFile ddFile, int orderNumber, DDConfig config, string billId)
        {
            // The history entry is appended in the same step as the record, so the bill's index in
            // the history matches its position in PartialRecords.
            DDHistoryManager.AppendBillId(ddFile.FilePath, orderNumber, billId);
            ddFile.AppendTransaction(orderNumber, config);
        }

        /// <summary>
        /// Met a jour la transaction de la facture donnee
        /// </summary>
        private static void UpdateTransaction(DDFile ddFile, int orderNumber, DDConfig config, string billId)
        {
            // The index comes from the history and must equal the record's position in the order,
            // because UpdateTransaction indexes PartialRecords with it directly.
            var index = DDHistoryManager.GetBillIdIndex(Path.GetDirectoryName(ddFile.FilePath), billId);
            ddFile.UpdateTransaction(orderNumber, index, config);
        }

        /// <summary>
        /// Permet de retirer une transaction
        /// Retourne si le fichier DD devrait etre efface
        /// </summary>
        private static bool RemoveTransaction(DDFile ddFile, string billId)
        {
            var folder = Path.GetDirectoryName(ddFile.FilePath);
            // The order number must be read before RemoveBillId, since after removal the bill can
            // no longer be found in the history.
            var orderNumber = DDHistoryManager.GetOrderNumberFromBillId(folder, billId);
            var index = DDHistoryManager.RemoveBillId(folder, billId);
            return ddFile.RemoveTransaction(orderNumber, index);
        }

        /// <summary>
        /// Retourne le chemin du fichier de destination
        /// </summary>
        private static string GetDebitDirectFilePath(DDConfig config, string folder)
        {
            // This uses the local clock, so the same invoice processed after midnight targets a
            // different file.
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            var filename = $"{today} Debit Direct {config.DDSenderId}.dd";
            return Path.Combine(GetDebitDirectFolder(folder), filename);
        }

        private static string GetDebitDirectFolder(string folder)
        {
            // Folder name shared by add and remove, so both must keep using this helper.
            return Path.Combine(folder, "Debit Direct");
        }
    }
}
