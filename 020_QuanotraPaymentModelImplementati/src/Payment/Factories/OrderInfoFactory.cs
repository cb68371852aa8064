/*
 * Creates OrderInfo objects and converts them to and from JSON. Create forwards its eight
 * arguments in the same order to the OrderInfo constructor. Export writes compact JSON without
 * null members, with enum values such as TransmissionStates written as text. Import reads those
 * names back and maps the nested generation options and dates to their concrete classes.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    internal sealed class OrderInfoFactory : IOrderInfoFactory, IJsonSerializable<IOrderInfo>
    {
        private readonly JsonSerializerSettings SerializationSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters        = new JsonConverter[] { new StringEnumConverter() },
            Culture           = CultureInfo.InvariantCulture
        };

        /// <summary>
        /// Without these two converters Json.NET could not build the interface-typed dates and
        /// generation options. A nullable transmissionState or isDta left out by export comes back
        /// as null.
        /// </summary>
        private readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[]
            {
                new StringEnumConverter(),
                new BusinessElementConverter<IOrderGenerationOptions, OrderGenerationOptions>(),
                new BusinessElementConverter<IOrderDates,             OrderDates>()
            },
            Culture = CultureInfo.InvariantCulture
        };

        public IOrderInfo Create(Guid orderId, string debtorIban, string title, string text, IOrderDates dates, TransmissionStates? transmissionState, bool? isDta, IOrderGenerationOptions generationOptions)
        {
            return new OrderInfo(orderId, debtorIban, title, text, dates, transmissionState, isDta, generationOptions);
        }

        public IOrderInfo CreateFromJson(string orderInfoJson)
        {
            return JsonConvert.DeserializeObject<OrderInfo>(orderInfoJson, DeserializationSettings);
        }

        public string ExportToJson(IOrderInfo orderInfo)
        {
            return JsonConvert.SerializeObject(orderInfo, Formatting.None, SerializationSettings);
        }
    }
}
