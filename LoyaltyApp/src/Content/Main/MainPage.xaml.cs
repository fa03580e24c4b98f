/*
 * Hosts the app's side menu and the page shown beside it, turning a chosen menu entry into a
 * detail page resolved from the TinyIoC container. Menu taps, department changes and the public
 * GoTo methods all end in SelectMenuItem, which checks sign-in, marks the entry selected and swaps
 * the detail page. The Android and iOS branches swap that page in different ways. GoToItem then
 * passes an item Guid to the shown page when that page implements IPageNotification, so deep links
 * open a section first and then the item inside it.
 */
using LoyaltyApp.Content.Commercial;
using LoyaltyApp.Content.Event;
using LoyaltyApp.Content.PunchCard;
using LoyaltyApp.Infrastructure.Analytics;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using System;
using System.Linq;
using System.Threading.Tasks;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        private ISessionData _SessionData { get; set; }

        public MainPage()
        {
            InitializeComponent();

            // Resolved once here and kept for the page's life; SelectMenuItem and
            // OnChooseDepartment both read sign-in and department state from it.
            _SessionData = TinyIoCContainer.Current.Resolve<ISessionData>();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            // The first detail page is built straight from the entry already marked selected,
            // without the sign-in check that SelectMenuItem applies.
            var menuItem = MasterPage.ViewModel.MenuItems.FirstOrDefault(x => x.IsSelected);
            Page page = TinyIoCContainer.Current.Resolve(menuItem.TargetType) as Page;
            page.Title = menuItem.Title;
            page.IconImageSource = menuItem.Icon;

            Detail = new NavigationPage(page);
        }
        public MainPageMenuItem GetSelectedMenuItem()
        {
            // Single throws unless exactly one entry has IsSelected set, so this depends on
            // SelectMenuItem keeping one selection at a time.
            return MasterPage.ViewModel.MenuItems.Single(x => x.IsSelected);
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainPageMenuItem;
            await SelectMenuItem(item);
        }

        private async Task SelectMenuItem(MainPageMenuItem item)
        {
            // Clearing the list selection below raises ItemSelected again with a null item, and
            // this return ends that second call.
            if (item == null)
            {
                return;
            }

            // Resetting the selection lets the same row be tapped again, because ItemSelected
            // fires only when the selection changes.
            MasterPage.ListView.SelectedItem = null;

            // Pages that need an account send a signed-out user to login. The menu swipe gesture
            // stays off until a later selection succeeds.
            if (!_SessionData.Account.IsAuthenticated && !item.AllowAnonymous)
            {
                IsPresented = false;
                AppNavigation.NavigateToLoginPage(Navigation);
                IsGestureEnabled = false;
            }
            else
            {
                // Only one entry may be selected at a time, which GetSelectedMenuItem's Single
                // relies on.
                MasterPage.ViewModel.ClearMenuSelection();
                item.IsSelected = true;
                Page page = TinyIoCContainer.Current.Resolve(item.TargetType) as Page;
                if (page != null)
                {
                    page.Title = item.Title;
                    page.IconImageSource = item.Icon;

                    IsPresented = false;

                    // Only iOS and Android change the detail here; on any other platform the page
                    // is resolved but Detail stays the same.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            Detail = new NavigationPage(page);
                            break;
                        case Device.Android:
                            // Android waits 250 ms after closing the menu. It then puts the new
                            // page under the current root and pops back to it, so the new page
                            // becomes the stack's only page.
                            await Task.Delay(250);

                            var rootPage = Detail.Navigation.NavigationStack[0];
                            Detail.Navigation.InsertPageBefore(page, rootPage);
                            await Detail.Navigation.PopToRootAsync();
                            break;
                    }

                    NavigationPage.SetTitleIconImageSource(page, IconImageSource);

                    IsGestureEnabled = true;
                }
            }
        }

        public async Task OnChooseDepartment()
        {
            // The action sheet shows department names, so the choice is mapped back by name; with
            // duplicate names the first match wins.
            var data = _SessionData.Department.Departments.Select(x => x.Name).ToArray();
            var action = await DisplayActionSheet(ResourceStrings.ChooseDepartment, ResourceStrings.ForgotPasswordPopupPage_Cancel, null, data);
            var selectedDepartment = _SessionData.Department.Departments.FirstOrDefault(x => x.Name == action);
            // Cancel returns the cancel text or null, which matches no department, and picking the
            // current department does nothing.
            if(selectedDepartment != null && selectedDepartment != _SessionData.Department.SelectedDepartment)
            {
                _SessionData.Department.SelectedDepartment = selectedDepartment;
                await _SessionData.Department.Save();

                // The analytics dimension is set only when the app data maps a Department
                // dimension to a slot.
                if (_SessionData.AppData.GACustomDimensions.ContainsKey(GADimensionType.Department))
                {
                    TinyIoCContainer.Current.Resolve<IAnalyticsService>().SetCustomDimension(
                        _SessionData.AppData.GACustomDimensions[GADimensionType.Department], selectedDepartment.Name);
                }

                MasterPage.ViewModel.RefreshMenuData();

                // Refreshing may drop the previously selected entry, in which case the first menu
                // entry is opened instead.
                var selectedPage = MasterPage.ViewModel.MenuItems.FirstOrDefault(x => x.IsSelected);
                await SelectMenuItem(selectedPage ?? MasterPage.ViewModel.MenuItems.FirstOrDefault());
            }
        }

        public async Task GoToCommercial(Guid commercialGuid)
        {
            await GoToItem(commercialGuid, typeof(CommercialItemContainerPage));
        }

        public async Task GoToPunchCard(Guid punchCardGuid)
        {
            await GoToItem(punchCardGuid, typeof(PunchCardItemContainerPage));
        }

        public async Task GoToEventOrNews(Guid eventGuid)
        {
            await GoToItem(eventGuid, typeof(EventsTabbedPage));
        }

        public async Task GoToPage(Type type)
        {
            // Types with no menu entry are ignored, leaving the current detail page in place.
            var menuItem = MasterPage.ViewModel.MenuItems.FirstOrDefault(x => x.TargetType == type);
            if (menuItem != null)
            {
                await SelectMenuItem(menuItem);
            }
        }

        private async Task GoToItem(Guid guid, Type type)
        {
            await GoToPage(type);

            // Checks whatever page the detail stack shows after navigation, so the Guid goes to
            // the section page only if it is now current.
            if ((Detail as NavigationPage)?.CurrentPage is IPageNotification sectionPage)
            {
                await sectionPage.GoToItem(guid);
            }
        }
    }
}
