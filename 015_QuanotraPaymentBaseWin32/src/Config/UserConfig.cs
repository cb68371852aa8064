/*
 * Holds a user's language, issuer, URL, data path and HackPayload as read-only values and checks
 * them on construction, so every existing instance has passed both checks. A failed check throws
 * AppConfigException with the UnsupportedLanguage or InvalidIssuer code.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Exceptions;

namespace Quanotra.Payment.Base.Win32.Config
{
    /// <summary>
    /// Quanotra implementation of the <see cref="IUserConfig"/> interface.
    /// </summary>
    internal class UserConfig : IUserConfig
    {
        public UserConfig(string language, string issuer, string url, string dataPath,
            Dictionary<string, string> hackPayload)
        {
            this.Language = language;
            this.Issuer = issuer;
            this.Url = url;
            this.DataPath = dataPath;
            this.HackPayload = hackPayload;

            // The checks read the properties, so they must run after the assignments above.
            // Language is checked before Issuer, and Url, DataPath and HackPayload are not
            // checked, so they may be null.
            this.CheckConfig();
        }

        private void CheckConfig()
        {
            this.CheckLanguage();
            this.CheckIssuer();
        }

        private void CheckLanguage()
        {
            if (this.Language != Languages.English &&
                this.Language != Languages.French &&
                this.Language != Languages.German &&
                this.Language != Languages.Italian)
            {
                throw new AppConfigException("The language is not supported", AppConfigException.UnsupportedLanguage);
            }
        }

        private void CheckIssuer()
        {
            // Issuer must be one or more ASCII letters, digits, hyphens or underscores. For
            // example, "bank-01_eu" passes, while "bank 01" and "" fail. A null issuer makes Match
            // throw ArgumentNullException instead.
            var pattern = new Regex("^[a-zA-Z0-9\\-_]+$");
            if (!pattern.Match(this.Issuer).Success)
            {
                throw new AppConfigException($"The issuer has an invalid name: {this.Issuer}", AppConfigException.InvalidIssuer);
            }
        }

        public string Language { get; }

        public string Issuer { get; }

        public string Url { get; }

        public string DataPath { get; }

        public Dictionary<string, string> HackPayload { get; }
    }
}
