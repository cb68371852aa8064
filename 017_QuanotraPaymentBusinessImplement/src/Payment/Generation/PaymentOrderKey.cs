/*
 * Immutable key describing one payment order by debtor, requested execution date, currency,
 * payment method, local instrument and service level. Equals and GetHashCode give it value
 * semantics, so payments whose keys match can be collected under the same key in a dictionary or
 * grouping. The constructor refuses a key without a debtor, a date or a currency.
 */
using System;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Business.Exceptions;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation
{
    internal sealed class PaymentOrderKey
    {
        public PaymentOrderKey(
            IParty debtor,
            DateTime? requestedExecutionDate,
            string currency,
            string paymentMethod,
            string localInstrument,
            string serviceLevel
        )
        {
            this.Debtor = debtor;
            this.RequestedExecutionDate = requestedExecutionDate;
            this.Currency = currency;
            this.PaymentMethod = paymentMethod;
            this.LocalInstrument = localInstrument;
            this.ServiceLevel = serviceLevel;

            // Fields are assigned before this check, but the exception keeps the object from being
            // used. Payment method, local instrument and service level may stay null, and two
            // nulls compare equal in Equals.
            if (this.Debtor == null || this.RequestedExecutionDate == null || this.Currency == null)
            {
                throw new PaymentGenerationException("The payment order cannot be created because either the debtor, the requested execution date or the currency is not set", PaymentGenerationException.Errors.MissingOrderAttributes, null);
            }
        }

        public IParty Debtor { get; }
        public DateTime? RequestedExecutionDate { get; }
        public string Currency { get; }
        public string PaymentMethod { get; }
        public string LocalInstrument { get; }
        public string ServiceLevel { get; }

        public override bool Equals(object obj)
        {
            var other = obj as PaymentOrderKey;

            if (other == null)
            {
                return false;
            }

            // The debtor is compared by name, IBAN and account number rather than by reference, so
            // two distinct IParty objects with the same values give equal keys.
            return this.Currency == other.Currency
                && this.RequestedExecutionDate == other.RequestedExecutionDate
                && this.Debtor.Name == other.Debtor.Name
                && this.Debtor.Account.Iban == other.Debtor.Account.Iban
                && this.Debtor.Account.Number == other.Debtor.Account.Number
                && this.PaymentMethod == other.PaymentMethod
                && this.LocalInstrument == other.LocalInstrument
                && this.ServiceLevel == other.ServiceLevel;
        }

        /// <summary>
        /// Concatenates all compared fields into one string and hashes it, so equal keys build
        /// identical strings and matching hashes. Null parts add nothing. With no separators,
        /// different splits share a hash: name "AB" with IBAN "C" matches name "A" with IBAN "BC".
        /// That only slows lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return (
                this.Currency
                + this.RequestedExecutionDate
                + this.Debtor.Name
                + this.Debtor.Account.Iban
                + this.Debtor.Account.Number
                + this.PaymentMethod
                + this.LocalInstrument
                + this.ServiceLevel
            ).GetHashCode();
        }
    }
}
