/*
 * Defines a dynamic menu page: its Guid, title, icon, a web link, a UseDepartmentUrls flag and a
 * per-department URL setup.
 */
using System;
namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppDynamicPageModel
    {
        public Guid Guid { get; set; }
        public string Title { get; set; }
        public string WebLink { get; set; }
        public string IconUrl { get; set; }
        public bool UseDepartmentUrls { get; set; }
        public DepartmentPageSetupModel DepartmentPageSetup { get; set; }

    }
}
