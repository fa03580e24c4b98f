/*
 * Converts a bound string to upper or lower case for display, choosing the direction from the
 * converter parameter; converting back is not supported.
 */
namespace LoyaltyApp.Content.Converters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class StringCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing parameter means upper case. Lower-casing the parameter lets values such as
            // "Upper" or "TL" match the cases below.
            string type = System.Convert.ToString(parameter ?? "u").ToLower();
            if (type != null)
            {
                switch (type)
                {
                    case "u":
                    case "upper":
                    case "tu":
                    case "toupper":
                        // The value must be a string or null; null passes through as null.
                        return ((string)value)?.ToUpper();
                    case "l":
                    case "lower":
                    case "tl":
                    case "tolower":
                        return ((string)value)?.ToLower();
                }
            }
            // Any other parameter, such as "x", returns the string unchanged.
            return (string)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
