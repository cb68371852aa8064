using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Quanotra.Payment.Model.Implementation.Utils {
    internal sealed class BusinessElementConverter<I, T> : JsonConverter {
        public override Boolean CanConvert(Type objectType) {
            return objectType == typeof(I);
        }

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer) {
            // Loads the whole JSON object first, then maps it onto T with the same serializer so
            // nested interface converters and settings still apply. A null member stays null.
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }
            return JObject.Load(reader).ToObject<T>(serializer);
        }

        /// <summary>
        /// Returning false keeps Json.NET from calling WriteJson, so the NotSupportedException
        /// below is never reached during serialization.
        /// </summary>
        public override Boolean CanWrite {
            get {
                return false;
            }
        }

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }
}
