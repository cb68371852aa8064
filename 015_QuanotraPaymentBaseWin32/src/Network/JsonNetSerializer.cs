using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp.Serializers;

namespace Quanotra.Payment.Base.Win32.Network
{
    /// <summary>
    /// Specific <see cref="ISerializer"/> implementation for Json .Net supporting
    /// serializing to JSON with string enum conversion.
    /// </summary>
    public class JsonNetSerializer : ISerializer
    {
        private readonly JsonSerializer _serializer;

        /// <summary>
        /// Creates a new instance of <see cref="JsonNetSerializer"/>
        /// using the default <see cref="JsonSerializer"/>, scroll to see default member values.
        /// </summary>
        public JsonNetSerializer()
        {
            this.ContentType = "application/json";
            // Null properties are left out of the output, while properties holding default values
            // such as 0 or false are still written.
            this._serializer = new JsonSerializer
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include,
            };

            // Enums are written by name, not by their numeric value.
            this._serializer.Converters.Add(new StringEnumConverter());
        }

        /// <summary>
        /// Create a new instance of <see cref="JsonNetSerializer"/>
        /// using the specified <see cref="JsonSerializer"/> object.
        /// </summary>
        /// <remarks>
        /// Allows customization of the <see cref="JsonSerializer"/> default member values.
        /// </remarks>
        /// <param name="serializer"><see cref="JsonSerializer"/> object to use for serialization</param>
        public JsonNetSerializer(JsonSerializer serializer)
        {
            // The given serializer is used as it is, so it gets no string enum converter unless
            // the caller adds one.
            this._serializer = serializer;
            this.ContentType = "application/json";
        }

        /// <summary>
        /// Serialize the object as JSON
        /// </summary>
        /// <param name="obj">Object to serialize.</param>
        /// <returns>JSON as String.</returns>
        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    // Indented output only adds whitespace; it does not change the parsed content.
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';

                    this._serializer.Serialize(jsonTextWriter, obj);

                    // Reads the text before the writers are disposed; the JsonTextWriter has
                    // already written to the StringWriter through Serialize.
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Format string to use for date serialization.
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// Not used for JSON serialization.
        /// </summary>
        public string RootElement { get; set; }

        /// <summary>
        /// Not used for JSON serialization.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// MIME content type of serialized content.
        /// </summary>
        public string ContentType { get; set; }
    }
}
