/*
 * Declares how IBvrNotification values are produced. Create receives every property of the
 * notification except V11Line, and WithV11Line supplies that line in a second step, returning an
 * IBvrNotification. The factory also inherits IJsonSerializable<IBvrNotification>.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;

using System;

namespace Quanotra.Payment.Model.Bvr
{
    public interface IBvrNotificationFactory : IJsonSerializable<IBvrNotification>
    {
        IBvrNotification Create(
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
            decimal? taxAmount
        );

        /// <summary>
        /// Callers must keep the returned notification; the interface has no setter through which
        /// the line could be placed on bvr itself.
        /// </summary>
        IBvrNotification WithV11Line(IBvrNotification bvr, string v11Line);
    }
}
