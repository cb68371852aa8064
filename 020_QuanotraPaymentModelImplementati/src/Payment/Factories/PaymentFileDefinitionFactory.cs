/*
 * Creates payment file definitions from an identification and a dictionary of string keys to
 * string sequences. It round-trips them through JSON with default Json.NET settings.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories
{
    class PaymentFileDefinitionFactory : IPaymentFileDefinitionFactory, IJsonSerializable<IPaymentFileDefinition>
    {
        public IPaymentFileDefinition Create(string identification, Dictionary<string,IEnumerable<string>> orders)
        {
            return new PaymentFileDefinition(identification, orders);
        }

        public IPaymentFileDefinition CreateFromJson(string definitionJson)
        {
            return JsonConvert.DeserializeObject<PaymentFileDefinition>(definitionJson);
        }

        /// <summary>
        /// Default settings keep null members, so a null dictionary is written as a JSON null
        /// rather than being omitted.
        /// </summary>
        public string ExportToJson(IPaymentFileDefinition definition)
        {
            return JsonConvert.SerializeObject(definition);
        }
    }
}
