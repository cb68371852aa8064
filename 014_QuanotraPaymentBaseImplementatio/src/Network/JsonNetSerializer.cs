using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp.Serializers;

namespace Quanotra.Payment.Base.Implementation.Network
{
    /// <summary>
    ///     Default JSON Serializer.
    /// </summary>
    public class JsonNetSerializer : ISerializer
    {
        /// <summary>
        /// Configured once and reused for every Serialize call.
        /// </summary>
        private readonly JsonSerializer _serializer;

        /// <summary>
        ///     Default serializer.
        /// </summary>
        public JsonNetSerializer()
        {
            ContentType = "application/json";
            // Omits null properties and keeps default values such as 0 or false.
            _serializer = new JsonSerializer
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include
            };

            // Writes enums as their names instead of numbers.
            _serializer.Converters.Add(new StringEnumConverter());
        }

        /// <summary>
        ///     Default serializer with overload for allowing custom Json.NET settings
        /// </summary>
        public JsonNetSerializer(JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
        }

        /// <summary>
        ///     Serialize the object as JSON
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>JSON as String</returns>
        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';

                    _serializer.Serialize(jsonTextWriter, obj);

                    // Reads the text while the writer is still open; Json.NET writes straight to
                    // the StringWriter, so the text is already complete.
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        ///     Unused for JSON Serialization
        /// </summary>
        public string DateFormat { get; set; }
        /// <summary>
        ///     Unused for JSON Serialization
        /// </summary>
        public string RootElement { get; set; }
        /// <summary>
        ///     Unused for JSON Serialization
        /// </summary>
        public string Namespace { get; set; }
        /// <summary>
        ///     Content type for serialized content
        /// </summary>
        public string ContentType { get; set; }
    }
}
