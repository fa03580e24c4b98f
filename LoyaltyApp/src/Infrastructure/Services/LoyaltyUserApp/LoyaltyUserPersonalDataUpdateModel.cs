/*
 * Carries a user's contact and password changes within a solution. Each value has a matching
 * Is…Changed flag, and Guid is nullable.
 */
using System;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    public class LoyaltyUserPersonalDataUpdateModel
    {
        public int SolutionId { get; set; }

        public Guid? Guid { get; set; }
        public string PhoneNumber { get; set; }
        public bool IsPhoneNumberChanged { get; set; }
        public string Email { get; set; }
        public bool IsEmailChanged { get; set; }
        public string Password { get; set; }
        public bool IsPasswordChanged { get; set; }
    }
}
