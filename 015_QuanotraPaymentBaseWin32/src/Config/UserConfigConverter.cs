using System;
using Quanotra.Payment.Base.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Base.Win32.Config
{
    /// <summary>
    /// Custom converter for <see cref="UserConfig"/> objects. This class is useful to make
    /// the <see cref="IUserConfig"/> object instances correspond to their Quanotra implementation.
    /// </summary>
    internal sealed class UserConfigConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Applies only where the declared type is the interface IUserConfig, not the concrete
            // class.
            return objectType == typeof(IUserConfig);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jo = JObject.Load(reader);
            // Deserializes through the UserConfig constructor, so the language and issuer checks
            // run on the loaded data too.
            return jo.ToObject<UserConfig>(serializer);
        }

        /// <summary>
        /// Returning false makes Json.NET serialize normally, so WriteJson is never called.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException("This converter is only used for reading.");
        }
    }
}
