/*
 * Marks whether the mobile verification page runs in add or edit mode.
 */
namespace LoyaltyApp.Content.MobileVerification
{
    public enum MobileVerificationPageType
    {
        Add = 0,
        Edit = 1
    }
}
