/*
 * Supplies the culture used by exchange services; ErrorHandlerLocaleProvider always returns
 * English.
 */
using System.Globalization;

namespace MelreVio.App.Core.Localization
{
    public interface ICurrentLocaleProvider
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
