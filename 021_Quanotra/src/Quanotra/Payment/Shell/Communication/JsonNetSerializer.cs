/*
 * Turns objects into indented JSON text for RestSharp requests, using a Json.NET serializer that
 * is either built by the parameterless constructor or supplied by the caller. Serialize writes
 * through a JsonTextWriter into a StringWriter and returns the text. Both constructors set
 * ContentType to JSON; the other properties are only stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp;
using RestSharp.Serializers;
using System.IO;

namespace Quanotra.Payment.Shell.Communication
{
    public class JsonNetSerializer : ISerializer
    {
        private readonly JsonSerializer _serializer;

        /// <summary>
        /// Default serializer
        /// </summary>
        public JsonNetSerializer()
        {
            this.ContentType = "application/json";
            // Null properties are left out, unmatched members in incoming JSON are ignored, and
            // default values such as 0 or false are still written. Enums are written by name, so a
            // value Pending becomes "Pending" rather than its number.
            this._serializer = new JsonSerializer
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include,
                Converters =
                {
                    new StringEnumConverter()
                }
            };
        }

        /// <summary>
        /// Default serializer with overload for allowing custom Json.NET settings
        /// </summary>
        public JsonNetSerializer(JsonSerializer serializer)
        {
            this.ContentType = "application/json";
            // The caller's serializer is used as given, without the enum converter or null
            // handling above.
            this._serializer = serializer;
        }

        /// <summary>
        /// Serialize the object as JSON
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

                    this._serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }

        public string DateFormat { get; set; }

        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string ContentType { get; set; }
    }
}
