/*
 * Wraps the list of per-department URL entries for a dynamic page.
 */
using System.Collections.Generic;
namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class DepartmentPageSetupModel
    {
        public List<DepartmentPageModel> DepartmentPages { get; set; }
    }
}
