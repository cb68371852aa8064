/*
 * Creates OrderGenerationOptions objects and converts them to and from JSON with Newtonsoft
 * default settings.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Newtonsoft.Json;

namespace Quanotra.Payment.Model.Implementation.Payment.Factories {
    internal sealed class OrderGenerationOptionsFactory : IOrderGenerationOptionsFactory, IJsonSerializable<IOrderGenerationOptions> {
        public IOrderGenerationOptions Create(bool? isSalary, bool? batchBooking, AdviceModes? adviceMode) {
            return new OrderGenerationOptions(isSalary, batchBooking, adviceMode);
        }

        /// <summary>
        /// Newtonsoft builds the object through its constructor by matching JSON keys to parameter
        /// names; a missing key gives null, and AdviceMode is read from the number that
        /// ExportToJson writes.
        /// </summary>
        public IOrderGenerationOptions CreateFromJson(string options) {
            return JsonConvert.DeserializeObject<OrderGenerationOptions>(options);
        }

        public string ExportToJson(IOrderGenerationOptions options) {
            return JsonConvert.SerializeObject(options, Formatting.None);
        }
    }
}
