/*
 * Records whether a password change started from the settings page or the login page.
 */
namespace LoyaltyApp.Content.Settings
{
    public enum PasswordChangeType
    {
        FromSettingsPage = 0,
        FromLoginPage = 1
    }
}
