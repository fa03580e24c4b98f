/*
 * Holds the app-wide setup fetched from the setup service and works out which features can be used
 * without logging in. Initialize resolves ILoyaltyAppSetupService and passes it a callback. When
 * the callback gets a non-null model, it copies that model into these properties, rebuilds
 * LoyaltyAppSetup and raises OnSetupChanged. Whenever a license type is set, it also hides the
 * license popup on the visible page. AllowAnonymous and AllowBirthday read only
 * LoyaltyAppModuleConfigurations, so they reflect the last setup received. If no model arrives,
 * the error is reported to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using TinyIoC;

namespace LoyaltyApp.Infrastructure.Session
{
    public class AppDataSession
    {
        /// <summary>
        /// Public delegate field that is raised only after every property has been copied from a
        /// received model, so handlers read the new setup in full.
        /// </summary>
        public Action OnSetupChanged;

        public Guid LoyaltyAppGuid { get; set; }

        public int SolutionId { get; set; }

        public string DefaultCountry { get; set; }

        /// <summary>
        /// Google Analytics ID.
        /// </summary>
        public string GATrackingId { get; set; }

        /// <summary>
        /// Maps each analytics dimension type to its dimension index. Once a model has been
        /// received, it is never null and holds only positive indexes.
        /// </summary>
        public Dictionary<GADimensionType, int> GACustomDimensions { get; set; }

        [Obsolete("This property is obsolete. Use 'LoyaltyAppModuleConfigurations' instead.")]
        public List<int> VisibleModules { get; set; }

        public List<LoyaltyAppDynamicPageModel> DynamicPages { get; set; }

        public LoyaltyLicenseType LicenseType { get; set; }

        public string CompanyName { get; set; }

        public LoyaltyAppFacebookModel FacebookModel { get; set; }

        public Models.ExorLiveUserModel ExorLiveModel { get; set; }

        public bool IsSendSMS { get; set; }

        public bool UseDepartmentImageAsMenuImage { get; set; }

        public List<LoyaltyAppModuleConfigurationModel> LoyaltyAppModuleConfigurations { get; set; }

        /// <summary>
        /// Gets or sets the loyalty checkin flow.
        /// </summary>
        /// <value>
        /// The loyalty checkin flow.
        /// </value>
        public LoyaltyCheckinFlow LoyaltyCheckinFlow { get; set; }

        /// <summary>
        /// Gets or sets the loyalty app setup.
        /// </summary>
        /// <value>
        /// The loyalty app setup.
        /// </value>
        public Infrastructure.LoyaltyAppSetup.LoyaltyAppSetup LoyaltyAppSetup { get; set; }

        public async Task Initialize(ServerState state)
        {
            // Reset on every call, and never taken from the setup model.
            LoyaltyCheckinFlow = LoyaltyCheckinFlow.CheckinAfterPayment;
            var setupReceived = false;

            // The callback receives the setup model, which may be null. The flag check after this
            // await sees only callbacks that ran before the returned task completed.
            await TinyIoCContainer.Current.Resolve<ILoyaltyAppSetupService>().GetSetup(new Guid(AppConstants.LoyaltyAppGuid), 0, currentModel =>
            {
                if (currentModel != null)
                {
                    setupReceived = true;

                    DefaultCountry = currentModel.DefaultCountry;

                    GATrackingId = currentModel.GATrackingId;

                    // Entries with an index of 0 or below are dropped, so {Department: 3, X: 0}
                    // becomes {Department: 3}. A null source gives an empty dictionary, so later
                    // lookups never hit null.
                    GACustomDimensions = currentModel.GACustomDimensions?.Where(x => x.Value > 0)?.ToDictionary(x => x.Key, x => x.Value) ?? new Dictionary<GADimensionType, int>();

                    VisibleModules = currentModel.VisibleModules;

                    DynamicPages = currentModel.DynamicPages;

                    SolutionId = currentModel.SolutionId;

                    LoyaltyAppGuid = currentModel.Guid;

                    LicenseType = currentModel.LicenseType;

                    CompanyName = currentModel.CompanyName;

                    FacebookModel = currentModel.FacebookModel;

                    IsSendSMS = currentModel.IsSendSMS;

                    // A fresh model copies only IsEnabled. A missing source model leaves it
                    // disabled, so its Refresh fetches nothing.
                    ExorLiveModel = new Models.ExorLiveUserModel
                    {
                        IsEnabled = currentModel.ExorLiveModel?.IsEnabled ?? false
                    };

                    // A fresh setup object replaces the old one on each call.
                    LoyaltyAppSetup = new Infrastructure.LoyaltyAppSetup.LoyaltyAppSetup();

                    LoyaltyAppSetup.Init(currentModel);

                    UseDepartmentImageAsMenuImage = currentModel.UseDepartmentImageAsMenuImage;

                    LoyaltyAppModuleConfigurations = currentModel.LoyaltyAppModuleConfigurations;

                    OnSetupChanged?.Invoke();
                }

                // Runs even when currentModel is null, using the LicenseType kept from an earlier
                // call or the default value.
                if (LicenseType != LoyaltyLicenseType.None)
                {
                    // Page access is queued on the UI thread, so Initialize does not wait for the
                    // popup to close.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Two layouts are handled: a content page shown directly in the detail
                        // navigation page, or one inside the selected tab's navigation page. Any
                        // other layout leaves the popup as it is.
                        if (Xamarin.Forms.Application.Current.MainPage is Content.Main.MainPage mainPage
                            && mainPage.Detail is Xamarin.Forms.NavigationPage navPage && navPage.CurrentPage is Content.Base.LoyaltyContentPage contentPage)
                        {
                            await contentPage.HideLicensePopup();
                        }
                        else
                        {
                            if (Xamarin.Forms.Application.Current.MainPage is Content.Main.MainPage newMainPage && newMainPage.Detail is Xamarin.Forms.NavigationPage newNavPage)
                            {
                                if (newNavPage.CurrentPage is Xamarin.Forms.TabbedPage tabbedPage &&
                                    tabbedPage.CurrentPage is Xamarin.Forms.NavigationPage newNavPage2 &&
                                    newNavPage2.CurrentPage is Content.Base.LoyaltyContentPage newContentPage)
                                {
                                    await newContentPage.HideLicensePopup();
                                }
                            }
                        }
                    });
                }
            });

            // Set only by the callback, so false here means no setup model was received in this call.
            if (!setupReceived)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("LoyaltyAppSetup is empty"),
                    new Dictionary<string, string>
                    {
                        {
                            "SetupGuid",
                            "00000000-0000-0000-0000-000000000000"
                        }
                    });
            }
        }

        /// <summary>
        /// True when News and Events or About Us is configured, or when any configuration's Guid is
        /// not one of the static module identifiers, such as a dynamic page. With null
        /// configurations, only the module check can run, and it returns false.
        /// </summary>
        public bool AllowAnonymous
        {
            get
            {
                var newsAndEventsModuleIdentifier = EnumHelper.GetAttributeOfType<Content.Main.ModuleIdentifierAttribute>(Content.Main.ModuleType.NewsAndEvents).Identifier;
                var aboutUsModuleIdentifier = EnumHelper.GetAttributeOfType<Content.Main.ModuleIdentifierAttribute>(Content.Main.ModuleType.AboutUs).Identifier;

                var hasVisibleModule = this.ModuleExists(new List<Guid> { newsAndEventsModuleIdentifier, aboutUsModuleIdentifier });

                // Collects the identifier attribute of every ModuleType value, which gives the set
                // of static modules.
                var staticModulesIdentifiers = Enum.GetValues(typeof(Content.Main.ModuleType)).Cast<Content.Main.ModuleType>().Select(x => EnumHelper.GetAttributeOfType<Content.Main.ModuleIdentifierAttribute>(x).Identifier).ToList();

                var anonymousPages = this.LoyaltyAppModuleConfigurations?.Any(x => !staticModulesIdentifiers.Contains(x.Guid)) ?? false;

                return hasVisibleModule || anonymousPages;
            }
        }

        /// <summary>
        /// True only when Offers and Deals or About Us appears in the module configurations.
        /// </summary>
        public bool AllowBirthday
        {
            get
            {
                var offersAndDealsModuleIdentifier = EnumHelper.GetAttributeOfType<Content.Main.ModuleIdentifierAttribute>(Content.Main.ModuleType.OffersAndDeals).Identifier;
                var aboutUsModuleIdentifier = EnumHelper.GetAttributeOfType<Content.Main.ModuleIdentifierAttribute>(Content.Main.ModuleType.AboutUs).Identifier;

                return this.ModuleExists(new List<Guid> { offersAndDealsModuleIdentifier, aboutUsModuleIdentifier });
            }
        }

        /// <summary>
        /// Returns false for null or empty configurations. Otherwise it returns true as soon as any
        /// configuration's Guid is in the given list.
        /// </summary>
        private bool ModuleExists(List<Guid> moduleGuids)
        {
            var moduleConfigurations = this.LoyaltyAppModuleConfigurations;

            if (moduleConfigurations == null)
            {
                return false;
            }

            return moduleConfigurations.Any(x => moduleGuids.Contains(x.Guid));
        }
    }
}
