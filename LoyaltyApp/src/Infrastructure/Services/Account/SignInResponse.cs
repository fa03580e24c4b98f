/*
 * Outcome of a sign-in: a success flag and a message, which HandleSignInResult fills with
 * localized text on failure.
 */
namespace LoyaltyApp.Infrastructure.Services.Account
{
    public class SignInResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
