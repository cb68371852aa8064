/*
 * Builds IBvrNotification objects and converts them to and from JSON. Create forwards its
 * seventeen arguments to the BvrNotification constructor, where comptabilisationDate becomes
 * AccountingDate and no V11 line is set. WithV11Line then produces a copy that carries the line.
 * Export and import use separate settings: writing drops nulls and names enums, while reading maps
 * interface-typed members to their concrete classes.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Model.Implementation.Payment;
using Quanotra.Payment.Model.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Bvr
{
    class BvrNotificationFactory : IBvrNotificationFactory, IJsonSerializable<IBvrNotification>
    {
        /// <summary>
        /// Null properties such as an absent V11Line or TaxAmount are omitted, enums are written by
        /// name, and the invariant culture fixes number and date formatting.
        /// </summary>
        readonly JsonSerializerSettings SerializationSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new JsonConverter[] { new StringEnumConverter() },
            Culture = CultureInfo.InvariantCulture
        };

        /// <summary>
        /// Json.NET cannot construct interfaces, so each converter pairs an interface with its
        /// implementation. For example, an IParty debtor is read as Party and its IAddress as
        /// Address; every nested interface type needs its own entry.
        /// </summary>
        readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[]
                {
                    new BusinessElementConverter<IAccount, Payment.Account>(),
                    new BusinessElementConverter<IFinancialInstitution, FinancialInstitution>(),
                    new BusinessElementConverter<IParty, Party>(),
                    new BusinessElementConverter<IAddress, Address>()
                },
            Culture = CultureInfo.InvariantCulture
        };

        public IBvrNotification Create(
            string identification,
            string transactionCode,
            string bankTransactionCode,
            bool isCredit,
            bool? reversalIndicator,
            string clientBvrNumber,
            string bvrReferenceNumber,
            string currency,
            decimal amount,
            IParty debtor,
            IParty creditor,
            DateTime? submissionDate,
            DateTime? processingDate,
            DateTime? comptabilisationDate,
            string rejectionCode,
            string taxCurrency,
            decimal? taxAmount)
        {
            return new BvrNotification(
                identification,
                transactionCode,
                bankTransactionCode,
                isCredit,
                reversalIndicator,
                clientBvrNumber,
                bvrReferenceNumber,
                currency,
                amount,
                debtor,
                creditor,
                submissionDate,
                processingDate,
                comptabilisationDate,
                rejectionCode,
                taxCurrency,
                taxAmount
                );
        }

        /// <summary>
        /// Returns a new notification rather than changing bvr, copying every property in
        /// constructor order and replacing only V11Line. Any V11 line already on bvr is
        /// overwritten, and a null argument clears it.
        /// </summary>
        public IBvrNotification WithV11Line(IBvrNotification bvr, string v11Line)
        {
            return new BvrNotification(
                bvr.Identification,
                bvr.TransactionCode,
                bvr.BankTransactionCode,
                bvr.IsCredit,
                bvr.ReversalIndicator,
                bvr.ClientBvrNumber,
                bvr.BvrReferenceNumber,
                bvr.Currency,
                bvr.Amount,
                bvr.Debtor,
                bvr.Creditor,
                bvr.SubmissionDate,
                bvr.ProcessingDate,
                bvr.AccountingDate,
                bvr.RejectionCode,
                bvr.TaxCurrency,
                bvr.TaxAmount,
                v11Line
                );
        }

        /// <summary>
        /// Missing JSON fields leave the matching constructor parameters at their defaults, so an
        /// omitted V11Line comes back null and an omitted Amount comes back 0.
        /// </summary>
        public IBvrNotification CreateFromJson(string bvrJson)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BvrNotification>(bvrJson, DeserializationSettings);
        }

        public string ExportToJson(IBvrNotification bvr)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(bvr, SerializationSettings);
        }
    }
}
