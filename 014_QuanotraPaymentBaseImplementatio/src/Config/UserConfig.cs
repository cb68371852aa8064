/*
 * Holds a user configuration and rejects it during construction when the language or issuer is
 * invalid, so any UserConfig built through its constructor has passed both checks.
 * UserConfigConverter lets Json.NET materialize members declared as IUserConfig by reading the
 * JSON object into the concrete UserConfig. Writing is left to the default serializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Exceptions;
using Newtonsoft.Json;

namespace Quanotra.Payment.Base.Implementation.Config
{
    internal sealed class UserConfigConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IUserConfig);
        }

        /// <summary>
        /// Loads the whole JSON object first and then converts it with the same serializer, so the
        /// converters already in force also apply to its properties.
        /// </summary>
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);
            return jObject.ToObject<UserConfig>(serializer);
        }

        /// <summary>
        /// Returning false makes Json.NET serialize IUserConfig values itself, so WriteJson below
        /// is not reached through normal serialization.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    internal class UserConfig : IUserConfig
    {
        public UserConfig(string language, string issuer, string url, string dataPath, string password,
            string softwareName, string softwareVersion, Dictionary<string, string> hackPayload)
        {
            Language = language;
            Issuer = issuer;
            Url = url;
            DataPath = dataPath;
            Password = password;
            SoftwareName = softwareName;
            SoftwareVersion = softwareVersion;
            HackPayload = hackPayload;
            CheckConfig();
        }

        /// <summary>
        /// Only language and issuer are checked; the URL, paths, password, software fields and
        /// payload are stored as given and may be null.
        /// </summary>
        private void CheckConfig()
        {
            CheckLanguage();
            CheckIssuer();
            
        }


        private void CheckLanguage()
        {
            // Null, or any value other than the four Languages constants, fails here with
            // UnsupportedLanguage.
            if (Language != Languages.English && Language != Languages.French && Language != Languages.German &&
                Language != Languages.Italian)
            {
                throw new AppConfigException("The language is not supported",
                    AppConfigException.Errors.UnsupportedLanguage);
            }
        }

        private void CheckIssuer()
        {
            // Issuer must be one or more ASCII letters, digits, hyphens or underscores:
            // "shop_01-a" passes, while "shop 01" or an empty string throws InvalidIssuer. A null
            // issuer makes Regex.Match throw ArgumentNullException instead.
            var issuerPattern = new Regex(@"^[a-zA-Z0-9\-_]+$");
            if (!issuerPattern.Match(this.Issuer).Success)
            {
                throw new AppConfigException(
                    String.Format(CultureInfo.InvariantCulture, "The issuer has an invalid name: {0}", this.Issuer),
                    AppConfigException.Errors.InvalidIssuer);
            }
        }

        public string Language { get; }
        public string Issuer { get; }
        public string Url { get; }
        public string DataPath { get; }
        public string Password { get; }
        public string SoftwareName { get; }
        public string SoftwareVersion { get; }
        public Dictionary<string, string> HackPayload { get; }
    }
}
