// Stand-in for Mono.Android's Java.Util.Locale: the default locale comes from the machine's culture.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale
    {
        static Locale _Default;
        readonly string _Name;

        public Locale(string language, string country)
        {
            _Name = string.IsNullOrEmpty(country) ? language : language + "_" + country;
        }

        /// <summary>
        /// The machine's current culture until set; the invariant culture counts as English.
        /// </summary>
        public static Locale Default
        {
            get
            {
                if (_Default != null)
                    return _Default;
                var parts = (CultureInfo.CurrentCulture.Name == "" ? "en" : CultureInfo.CurrentCulture.Name).Split('-');
                return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : null);
            }
            set { _Default = value; }
        }

        public override string ToString() => _Name;
    }
}
