/*
 * Creates OrderDates from four optional dates and round-trips them through JSON. Export drops null
 * dates and writes compact output. Import binds the remaining fields to the OrderDates
 * constructor, so a date absent from the JSON comes back as null.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class OrderDatesFactory : IOrderDatesFactory, IJsonSerializable<IOrderDates>
    {
        private readonly JsonSerializerSettings SerializationSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters        = new JsonConverter[] { new StringEnumConverter() },
            Culture           = CultureInfo.InvariantCulture
        };

        /// <summary>
        /// Unlike serialization, no null handling is set here. The invariant culture makes date
        /// parsing independent of the machine locale, and StringEnumConverter reads back enum names
        /// written by export.
        /// </summary>
        private readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[] { new StringEnumConverter() },
            Culture    = CultureInfo.InvariantCulture
        };

        public IOrderDates Create(DateTime? creationDate, DateTime? transmissionDate, DateTime? lastModificationDate, DateTime? archivingDate)
        {
            return new OrderDates(creationDate, transmissionDate, lastModificationDate, archivingDate);
        }

        public IOrderDates CreateFromJson(string dates)
        {
            return JsonConvert.DeserializeObject<OrderDates>(dates, DeserializationSettings);
        }

        public string ExportToJson(IOrderDates dates)
        {
            return JsonConvert.SerializeObject(dates, Formatting.None, SerializationSettings);
        }
    }
}
