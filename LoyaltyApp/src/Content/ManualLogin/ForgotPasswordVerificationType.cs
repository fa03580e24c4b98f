/*
 * Verification channel for password recovery, pinned explicitly to 0 and 1.
 */
namespace LoyaltyApp.Content.ManualLogin
{
    public enum ForgotPasswordVerificationType
    {
        Email = 0,
        Mobile = 1
    }
}
