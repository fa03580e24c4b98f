/*
 * Carries profile changes for a user within a solution: full name, gender and an optional
 * birthday, with a nullable Guid.
 */
using System;
namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    public class LoyaltyUserUpdateModel
    {
        public int SolutionId { get; set; }

        public Guid? Guid { get; set; }
        public string FullName { get; set; }
        public GenderType Gender { get; set; }
        public DateTime? Birthday { get; set; }
    }
}
