using System.Globalization;

namespace LoyaltyApp.Localization
{
    /// <summary>
    /// Gives and sets the culture of the device.
    /// </summary>
    public interface ILocalizationService
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
