/*
 * Creates validated UserConfig objects from parameters or from JSON and exports them back to JSON.
 * Any Json.NET or construction failure becomes an AppConfigException with SerializationError.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Utils;
using JsonReader = Newtonsoft.Json.JsonReader;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using JsonWriter = Newtonsoft.Json.JsonWriter;

namespace Quanotra.Payment.Base.Implementation.Config
{
    internal class UserConfigFactory : IUserConfigFactory, IJsonSerializable<IUserConfig>
    {
        private readonly JsonSerializerSettings DeserializationSettings;

        public UserConfigFactory()
        {
            // The converter acts only on values typed IUserConfig, while CreateFromJson below
            // targets the concrete class directly.
            DeserializationSettings = new JsonSerializerSettings()
            {
                Converters = new JsonConverter[] { new UserConfigConverter() }
            };
        }

        public IUserConfig Create(string language, string issuer, string url = null, string dataPath = null,
            string password = null, string softwareName = null, string softwareVersion = null, Dictionary<string, string> hackPayload = null)
        {
            // Validation runs in the UserConfig constructor, so an unsupported language or a bad
            // issuer throws AppConfigException here.
            return new UserConfig(language, issuer, url, dataPath, password, softwareName, softwareVersion, hackPayload);
        }

        public IUserConfig CreateFromJson(string config)
        {
            try
            {
                // The catch takes every exception, so an error raised while the object is built
                // also surfaces as SerializationError, with the original kept as the inner
                // exception.
                return JsonConvert.DeserializeObject<UserConfig>(config, DeserializationSettings);
            }
            catch (Exception e)
            {
                throw new AppConfigException("Could not deserialize config object",
                    AppConfigException.Errors.SerializationError, e);
            }
        } 

        public string ExportToJson(IUserConfig config)
        {
            try
            {
                // Uses default settings, so every public property of UserConfig, including
                // Password and HackPayload, is written out.
                return JsonConvert.SerializeObject(config);
            }
            catch (Exception e)
            {
                throw new AppConfigException("Could not serialize config object",
                    AppConfigException.Errors.SerializationError, e);
            }

        }
    }
}
