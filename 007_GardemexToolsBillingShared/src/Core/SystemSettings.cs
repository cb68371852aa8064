/*
 * Static settings that Initialize resets: check mode switched off and the language taken from the
 * current UI culture.
 */
using System;
using System.Globalization;

namespace Gardemex.Tools.Billing.Shared.Core
{
    /// <summary>
    /// Provides various system-wide settings.
    /// </summary>
    public class SystemSettings
    {
        public static bool CheckMode;
        public static int Language;

        public static void Initialize()
        {
            CheckMode = false;

            // Only the part before the first hyphen is used, so "de-CH" gives "de" and German. The
            // invariant culture's empty name gives French, and any other language such as "it"
            // makes Initialize throw.
            SetSystemLanguage(CultureInfo.CurrentUICulture.Name.Split('-')[0]);
        }

        public static void SetSystemLanguage(string language)
        {
            switch(language)
            {
                case "en":
                    Language = Messages.UserLanguages.English;
                    break;
                case "fr":
                    Language = Messages.UserLanguages.French;
                    break;
                case "de":
                    Language = Messages.UserLanguages.German;
                    break;
                case "":
                    Language = Messages.UserLanguages.French;
                    break;
                default:
                    throw new ArgumentException("The specific language parameter is invalid (should be en, fr or de).");
            }
        }
    }
}
