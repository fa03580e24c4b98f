namespace LoyaltyApp.Content.Converters
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using Xamarin.Forms;

    /// <summary>
    /// True when there is something to show: a non-empty text, a list with items or any other
    /// non-null value.
    /// </summary>
    public class AvailabilityToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case string text:
                    return !string.IsNullOrEmpty(text);
                case IEnumerable items:
                    return items.Cast<object>().Any();
                default:
                    return value != null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
