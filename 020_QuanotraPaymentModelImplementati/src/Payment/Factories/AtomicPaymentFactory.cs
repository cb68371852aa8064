/*
 * Creates atomic payments and converts them to and from JSON. Create forwards to the AtomicPayment
 * constructor. CreateFromJson and ExportToJson each use their own settings and turn any failure
 * into an AtomicPaymentException with the SerializationError code. The original exception is kept
 * as the inner one, so callers only have to handle a single exception type.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Exceptions;
using Quanotra.Payment.Model.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class AtomicPaymentFactory : IAtomicPaymentFactory, IJsonSerializable<IAtomicPayment>
    {
        /// <summary>
        /// Output omits null members, writes enums by name and stays culture-invariant, so a null
        /// amount simply produces no amount field.
        /// </summary>
        private readonly JsonSerializerSettings SerializationSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters        = new JsonConverter[] { new StringEnumConverter() },
            Culture           = CultureInfo.InvariantCulture
        };

        /// <summary>
        /// StringEnumConverter lets the enum names written by ExportToJson be read back. The
        /// BusinessElementConverter entries map interface-typed members such as IParty, IAccount
        /// and IRemittanceInformation to their concrete classes, which Json.NET could not construct
        /// alone.
        /// </summary>
        private readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[]
            {
                new StringEnumConverter(),
                new BusinessElementConverter<IAccount, Account>(),
                new BusinessElementConverter<IFinancialInstitution, FinancialInstitution>(),
                new BusinessElementConverter<IRemittanceInformation, RemittanceInformation>(),
                new BusinessElementConverter<IParty, Party>(),
                new BusinessElementConverter<IAddress, Address>()
            },
            Culture = CultureInfo.InvariantCulture
        };

        public IAtomicPayment Create(string identification, string type, IParty debtor, IParty creditor,
            decimal? amount, string currency, IRemittanceInformation remittanceInformation,
            DateTime? requestedExecutionDate, string localInstrument, string chargeBearer, string serviceLevel,
            string paymentMethod, string reason)
        {
            // Arguments are positional, and from chargeBearer onward they follow a different order
            // than this method's parameters. Keep each one matched to its position in the
            // AtomicPayment constructor when editing either signature.
            return new AtomicPayment(
                identification,
                type,
                debtor,
                creditor,
                amount,
                currency,
                remittanceInformation,
                requestedExecutionDate,
                chargeBearer,
                reason,
                paymentMethod,
                localInstrument,
                serviceLevel
            );
        }

        public IAtomicPayment CreateFromJson(string payment)
        {
            try
            {
                return JsonConvert.DeserializeObject<AtomicPayment>(payment, DeserializationSettings);
            }
            catch (Exception exception)
            {
                // A null or malformed input string therefore surfaces as AtomicPaymentException
                // rather than as a Json.NET exception.
                throw new AtomicPaymentException("Could not create atomic payment from json", AtomicPaymentException.Errors.SerializationError, exception);
            }
        }

        public string ExportToJson(IAtomicPayment payment)
        {
            try
            {
                return JsonConvert.SerializeObject(payment, Formatting.None, SerializationSettings);
            }
            catch (Exception exception)
            {
                throw new AtomicPaymentException("Could not export atomic payment to json", AtomicPaymentException.Errors.SerializationError, exception);
            }
        }
    }
}
