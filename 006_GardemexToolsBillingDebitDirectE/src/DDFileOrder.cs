namespace Gardemex.Tools.Billing.DebitDirect.Engine
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    #endregion Using directives

    /// <summary>
    /// One order in an order file. It holds the header and total records verbatim and only rebuilds
    /// the total after each change.
    /// </summary>
    public class DDFileOrder
    {
        #region Constructors

        /// <summary>
        /// Constructeur de base
        /// </summary>
        public DDFileOrder()
        {
            // The empty header and total mean that total extractors return 0 or -1 until real
            // records are set.
            PartialRecords = new List<string>();
            TotalRecord = "";
            HeaderRecord = "";
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Retourne le contenu de la commande en une suite de lignes
        /// </summary>
        public List<string> GetContentLines()
        {
            var lines = new List<string> { HeaderRecord };
            lines.AddRange(PartialRecords);
            lines.Add(TotalRecord);

            return lines;
        }

        #region Transaction manipulation

        /// <summary>
        /// Rajoute une transaction a la fin
        /// </summary>
        public void AppendTransaction(DDConfig config)
        {
            // Extraction du montant de la derniere transaction
            var lastAmount = DDOrderBuilder.ExtractAmountFromTotalRecord(TotalRecord);

            // Ajout de la transaction
            PartialRecords.Add(DDOrderBuilder.BuildTransaction(config, OrderNumber, PartialRecords.Count + 1));

            // Modification du montant et du nombre de transaction
            SetTotalRecord(lastAmount + config.TotalAmount);
        }

        /// <summary>
        /// Met a jour une transaction a un index particulier
        /// </summary>
        public void UpdateTransaction(int index, DDConfig config)
        {
            // Extraction du montant de la transaction
            var transactionAmount = DDOrderBuilder.ExtractAmountFromPartialRecord(PartialRecords[index]);

            // The old amount is replaced by the new one; for example a total of 300.00 with an old
            // 100.00 and a new 120.00 gives 320.00.
            var newTotalAmount = DDOrderBuilder.ExtractAmountFromTotalRecord(TotalRecord) - transactionAmount
                                 + config.TotalAmount;

            // Modification de la transaction
            PartialRecords[index] = DDOrderBuilder.BuildTransaction(config, OrderNumber, index + 1);

            // Modification du montant et du nombre de transaction
            SetTotalRecord(newTotalAmount);
        }

        /// <summary>
        /// Permet de retirer une transaction
        /// retourne vrai si le fichier devrait etre supprime
        /// </summary>
        public bool RemoveTransaction(int index)
        {
            // Extraction du montant de la transaction
            var transactionAmount = DDOrderBuilder.ExtractAmountFromPartialRecord(PartialRecords[index]);

            var newTotalAmount = DDOrderBuilder.ExtractAmountFromTotalRecord(TotalRecord) - transactionAmount;

            // Retrait la transaction
            PartialRecords.RemoveAt(index);

            // On doit decaler les numeros des transactions
            for (var i = index; i < PartialRecords.Count; i++)
            {
                // Records after the removed one shift down by one number, so 1,2,3,4 with the 2nd
                // removed becomes 1,2,3.
                PartialRecords[i] = DDOrderBuilder.DecreaseTransactionNumberFromPartialRecord(PartialRecords[i]);
            }

            // Mise a jour du montant et du nombre de transaction
            SetTotalRecord(newTotalAmount);

            // True when the order has no transactions left, and the caller then removes the whole
            // order.
            return PartialRecords.Count == 0;
        }

        #endregion Transaction manipulation

        #endregion Public methods

        #region Public static methods

        /// <summary>
        /// Construit une commande a partir d'un ensemble de lignes
        /// </summary>
        public static DDFileOrder NewOrderFromContentLines(List<string> lines)
        {
            // On recupere le premier enregistrement
            var origin = lines[0].Substring(0, 35);
            var order = new DDFileOrder { HeaderRecord = lines[0] };
            lines.RemoveAt(0);

            // On prend les transactions
            order.PartialRecords = lines.TakeWhile(l => l.Substring(35, 2) == "47").ToList();
            if ((order.PartialRecords != null) && (order.PartialRecords.Count > 0))
            {
                lines.RemoveRange(0, order.PartialRecords.Count);
            }

            order.TotalRecord = lines[0];
            lines.RemoveAt(0);

            // Extraction des informations de configuration a partir du total
            order.OrderNumber = DDOrderBuilder.ExtractOrderNumberFromTotalRecord(order.TotalRecord);
            order.DueDate = DDOrderBuilder.ExtractDueDateFromTotalRecord(order.TotalRecord);
            order.ExtractBasicConfigFromTotalRecord();

            // On le renvoi
            return order;
        }

        /// <summary>
        /// Permet de creer une nouvelle commande vide
        /// </summary>
        public static DDFileOrder NewEmptyOrder(int orderNumber, DDConfig config)
        {
            // The new order starts with zero transactions and a zero amount. Its due date, sender
            // and currency are then read back from the built total, so they match what a loaded
            // order would hold.
            var newOrder = new DDFileOrder
            {
                HeaderRecord = DDOrderBuilder.BuildHeaderRecord(orderNumber, config),
                TotalRecord = DDOrderBuilder.BuildTotalRecord(
                    orderNumber,
                    0,
                    config.DDDueDate,
                    config.DDSenderId,
                    config.Currency,
                    0.0m),
                OrderNumber = orderNumber
            };

            newOrder.DueDate = DDOrderBuilder.ExtractDueDateFromTotalRecord(newOrder.TotalRecord);
            newOrder.ExtractBasicConfigFromTotalRecord();

            return newOrder;
        }

        #endregion Public static methods

        #region Properties

        /// <summary>
        /// Numero de commande
        /// </summary>
        public int OrderNumber { get; private set; }

        /// <summary>
        /// Date de l'echeance
        /// </summary>
        public int DueDate { get; private set; }

        /// <summary>
        /// Numero de l'envoyeur
        /// </summary>
        public string SenderId { get; private set; }

        /// <summary>
        /// Monnaie utilisee pour cette commande
        /// </summary>
        public string Currency { get; private set; }

        /// <summary>
        /// Enregistrement d'en-tete de commande
        /// </summary>
        public string HeaderRecord { get; private set; }

        /// <summary>
        /// Partie des enregistrements de transactions
        /// </summary>
        public List<string> PartialRecords { get; private set; }

        /// <summary>
        /// Enregistrement de total de commande
        /// </summary>
        public string TotalRecord { get; private set; }

        #endregion Properties

        #region Private methods

        /// <summary>
        /// Construit l'enregistrement total a partir d'un montant
        /// </summary>
        private void SetTotalRecord(decimal amount)
        {
            // DueDate is an int, so a year like 05 is stored as 50305 and ToString drops the
            // leading zero, which ParseExact with "yyMMdd" rejects.
            TotalRecord = DDOrderBuilder.BuildTotalRecord(
                OrderNumber,
                PartialRecords.Count,
                DateTime.ParseExact(DueDate.ToString(), "yyMMdd", CultureInfo.InvariantCulture),
                SenderId,
                Currency,
                amount);
        }

        /// <summary>
        /// Extrait des informations de configuration a partir de l'enregistrement de total
        /// </summary>
        private void ExtractBasicConfigFromTotalRecord()
        {
            SenderId = DDOrderBuilder.ExtractSenderIdFromTotalRecord(TotalRecord);
            Currency = DDOrderBuilder.ExtractCurrencyFromTotalRecord(TotalRecord);
        }

        #endregion Private methods
    }
}
