using MelreVio.App.Core.Localization;
using Java.Util;
using LoyaltyApp.Localization;
using System;
using System.Globalization;
using System.Threading;

namespace LoyaltyApp.Droid.Services
{
    public class LocalizationService : ILocalizationService, ICurrentLocaleProvider
    {
        #region Public Methods

        /// <summary>
        /// Sets both the formatting culture and the resource culture, but only on the calling
        /// thread.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            // Get string for the android culture
            string androidLanguage = "en";

            Locale acl = Java.Util.Locale.Default;
            // Java writes locales with an underscore, so "en_US" becomes "en-US" before mapping.
            androidLanguage = AndroidToDotnetLanguage(acl.ToString().Replace("_", "-"));

            CultureInfo ci = null;
            try {
                // Convert Android string into .NET culture
                ci = new CultureInfo(androidLanguage);
            }
            catch (CultureNotFoundException) {
                // Tries the full name first, then the language part alone, and finally English.
                try {
                    // If we can't find a specific dotnet locale, try to fall back a level
                    // For example, in Android this could be 'zh-Hans'
                    // In .NET we can't create the culture unless if use a 'parent' language without an country
                    // so fall back one step from 'zh-Hans' to 'zh'
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(androidLanguage)));
                }
                catch (CultureNotFoundException) {
                    // Last resort fallback to English
                    ci = new CultureInfo("en");
                }
            }

            return ci;
        }

        #endregion

        #region Private Methods

        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;

            // Only the listed codes are rewritten. Every other code passes through unchanged.
            switch (androidLanguage) {
                // Malaysian and Brunei is the same language with
                // different country codes
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":  // none of non-BN/MY will really be hit
                    netLanguage = "ms";
                    break;
                case "in-ID": // "in" is deprecated for Indonesian, but .NET expects "id"
                    netLanguage = "id-ID"; // Indonesian uses -ID country code in .NET
                    break;
                case "gsw-CH": // While this is a valid culture in .NET, the constructor does not support it
                    netLanguage = "de-CH"; // Use German - Switzerland
                    break;
                    // Add more application-specific cases here (if required)
                    // ONLY use cultures that have been tested and known to work
            }

            return netLanguage;
        }

        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode) {
                // A bare "gsw" is also mapped to German (Switzerland), since the language code
                // alone would fail the same way.
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }

            return netLanguage;
        }

        #endregion
    }
}
