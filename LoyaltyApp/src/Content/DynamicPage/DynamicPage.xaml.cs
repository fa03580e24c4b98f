/*
 * Shows a web page in a web view for the menu item that is currently selected on the main page.
 * Each time the page appears, the view model looks up that item's dynamic page in the session data
 * and picks a URL. It uses the department-specific URL when one is enabled and set, and the page's
 * general link otherwise. It then appends user and department GUIDs to the query and publishes the
 * result through WebLink. A loading state starts in Initialize and is ended by the web view's
 * navigation callbacks.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Content.Main;
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Session;
using System;
using LoyaltyApp.Infrastructure.Helpers;
using MelreVio.App.Core.Helpers;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Localization;

namespace LoyaltyApp.Content.DynamicPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicPage : BaseContentPage
    {
        DynamicPageViewModel _ViewModel;
        public DynamicPageViewModel ViewModel
        {
            get { return _ViewModel; }
            // Setting the view model also makes it the binding context, so the XAML bindings
            // follow it.
            set { BindingContext = _ViewModel = value; }
        }

        public DynamicPage(ISessionData sessionData)
		{
			InitializeComponent();

            ViewModel = new DynamicPageViewModel(sessionData);
            
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

            // The main page must be a MainPage; otherwise the as-cast yields null and this call
            // throws.
            var menuItem = (Application.Current.MainPage as MainPage).GetSelectedMenuItem();

            ViewModel.Initialize(menuItem.Identifier);

            // Either the FinishNavigation callback or the Navigated event ends the loading state
            // started by Initialize.
            webView.FinishNavigation = ViewModel.CompleteLoading;
            // Removed first, so a page that appears again keeps one handler.
            webView.Navigated -= WebView_Navigated;
            webView.Navigated += WebView_Navigated;
		}
        
        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.CompleteLoading();
        }
        
    }

    public class DynamicPageViewModel : ContentPageViewModelBase
    {
        #region Fields
        public ISessionData _SessionData;

        private const string LOYALTY_USER_GUID = "loyaltyUserGuid";
        private const string DEPARTMENT_GUID = "departmentGuid";
        #endregion

        public DynamicPageViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
        }

        public void Initialize(Guid identifier)
        {
            WorkStart(ResourceStrings.LoadingPage_Loading);

            var webLink = string.Empty;
            // Single throws if no dynamic page, or more than one, has this identifier.
            LoyaltyAppDynamicPageModel dynamicPage = _SessionData.AppData.DynamicPages.Single(p => p.Guid == identifier);
            if(dynamicPage.UseDepartmentUrls)
            {
                // A missing setup or page list gives null here, but two entries for the same
                // department make SingleOrDefault throw.
                var departmentPage = dynamicPage.DepartmentPageSetup?.DepartmentPages?.SingleOrDefault(x => x.DepartmentId == _SessionData.Department.SelectedDepartment.Id);
                if(!string.IsNullOrEmpty(departmentPage?.Url))
                {
                    webLink = departmentPage.Url;
                }
            }
            // Falls back to the general link when department URLs are off or no usable department
            // URL was found.
            if(string.IsNullOrEmpty(webLink))
            {
                webLink = dynamicPage.WebLink;
            }

            WebLink = AddQueryParameters(webLink);
        }

        public void CompleteLoading()
        {
            WorkEnded();
        }

        #region Model Properties
        string _WebLink;
        public string WebLink
        {
            get { return _WebLink; }
            set { SetField(ref _WebLink, value); }
        }
        #endregion
        private string AddQueryParameters(string webLink)
        {
            // An empty link gives an empty WebLink, with no query parameters added.
            if (!string.IsNullOrEmpty(webLink))
            {
                var uriBuilder = new UriBuilder(webLink);
                // Parameters already in the link are kept and merged with the ones added below.
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);

                // The user GUID is added only for a signed-in account, while the department GUID
                // is always added.
                if (_SessionData.Account.IsAuthenticated)
                {
                    SetQueryParameter(LOYALTY_USER_GUID, _SessionData.Account.CurrentUser.Guid.ToString(), query);
                }

                SetQueryParameter(DEPARTMENT_GUID, _SessionData.Department.SelectedDepartment.Guid.ToString(), query);

                uriBuilder.Query = query.ToString();

                return uriBuilder.Uri.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        private void SetQueryParameter(string key, string value, HttpValueCollection queryItems)
        {

            // Overwriting rather than adding keeps one value per key, so a link with
            // departmentGuid=a ends with only the selected department's GUID.
            if (queryItems.ContainsKey(key))
            {
                queryItems[key] = value;
            }
            else
            {
                queryItems.Add(key, value);
            }
        }
    }
}
