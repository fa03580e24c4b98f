namespace LoyaltyApp.Localization
{
    /// <summary>
    /// A platform locale string split into its language and locale parts ("en-US", "en_US").
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            PlatformString = platformCultureString.Replace("_", "-");
            var parts = PlatformString.Split('-');
            LanguageCode = parts[0];
            LocaleCode = parts.Length > 1 ? parts[1] : "";
        }

        public string PlatformString { get; private set; }

        public string LanguageCode { get; private set; }

        public string LocaleCode { get; private set; }
    }
}
