/*
 * Links one department id to a URL string.
 */
namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class DepartmentPageModel
    {
        public int DepartmentId { get; set; }
        public string Url { get; set; }
    }
}
