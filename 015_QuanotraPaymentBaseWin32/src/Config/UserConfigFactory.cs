/*
 * Builds UserConfig instances from separate values or from JSON text, and writes any IUserConfig
 * back to JSON. Both ways of building end in the UserConfig constructor, so the same language and
 * issuer checks apply. A JSON failure in either direction is rethrown as AppConfigException with
 * SerializationError and the original exception as the inner exception.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;

namespace Quanotra.Payment.Base.Win32.Config
{
    /// <summary>
    /// Quanotra implementation of the <see cref="IUserConfigFactory"/> interface.
    /// </summary>
    internal class UserConfigFactory : IUserConfigFactory, IJsonSerializable<IUserConfig>
    {
        private readonly JsonSerializerSettings DeserializationSettings;

        public UserConfigFactory()
        {
            // The converter applies only where IUserConfig is the declared type inside the JSON
            // being read. The top-level call below asks for UserConfig directly.
            this.DeserializationSettings = new JsonSerializerSettings()
            {
                Converters = new JsonConverter[] { new UserConfigConverter() }
            };
        }

        public IUserConfig Create(string language, string issuer, string url = null,
            string dataPath = null, Dictionary<string, string> hackPayload = null)
        {
            return new UserConfig(language, issuer, url, dataPath, hackPayload);
        }

        public IUserConfig CreateFromJson(string config)
        {
            try
            {
                // Json.NET fills UserConfig through its constructor, so a validation
                // AppConfigException raised there is caught below and reported as
                // SerializationError.
                return JsonConvert.DeserializeObject<UserConfig>(config, this.DeserializationSettings);
            }
            catch (Exception exception)
            {
                throw new AppConfigException("Could not deserialize config object",
                    AppConfigException.SerializationError, exception);
            }
        }

        public string ExportToJson(IUserConfig config)
        {
            try
            {
                return JsonConvert.SerializeObject(config);
            }
            catch (Exception exception)
            {
                throw new AppConfigException("Could not serialize config object",
                    AppConfigException.SerializationError, exception);
            }
        }
    }
}
