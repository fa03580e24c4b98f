/*
 * Carries the whole app configuration returned by the setup service: branding such as logo, menu
 * image, welcome text and main color, analytics settings, license type, visible modules, dynamic
 * pages, feature toggles and module configurations.
 */
using System;
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppSetupModel
    {
        public Guid Guid { get; set; }
        /// <summary>
        /// This matches the currentVersion that LoyaltyAppSetupService sends with the request and
        /// places in its cache key.
        /// </summary>
        public int SetupVersion { get; set; }
        public int SolutionId { get; set; }
        public string LogoUrl { get; set; }

        public string MenuImageUrl { get; set; }
        public string WelcomeText { get; set; }
        public string MainColor { get; set; }
        public string DefaultCountry { get; set; }
        public string GATrackingId { get; set; }
        public bool IsSendSMS { get; set; }

        public List<int> VisibleModules { get; set; }
        public bool UseDepartmentImageAsMenuImage { get; set; }
        public List<LoyaltyAppDynamicPageModel> DynamicPages { get; set; }
        /// <summary>
        /// Being a dictionary, it maps each dimension type to at most one integer.
        /// </summary>
        public Dictionary<GADimensionType, int> GACustomDimensions { get; set; }
        public LoyaltyLicenseType LicenseType { get; set; }
        public string CompanyName { get; set; }
        public LoyaltyAppFacebookModel FacebookModel { get; set; }
        public LoyaltyAppExorLiveModel ExorLiveModel { get; set; }
        public List<LoyaltyAppModuleConfigurationModel> LoyaltyAppModuleConfigurations { get; set; }
    }
}
