using System.Threading.Tasks;
using LoyaltyApp.Content;
using LoyaltyApp.Infrastructure.Session;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.IOC
{
    /// <summary>
    /// Page changes of the app. Under the master-detail main page, pages go on the detail's
    /// navigation stack, because the master-detail page cannot push itself.
    /// </summary>
    public static class AppNavigation
    {
        public static void Navigate(INavigation navigation, Page page)
        {
            GetNavigation(navigation).PushAsync(page);
        }

        public static async Task Back(INavigation navigation, int count)
        {
            for (int i = 0; i < count; i++)
                await GetNavigation(navigation).PopAsync();
        }

        /// <summary>
        /// Replaces the whole app with the login flow.
        /// </summary>
        public static void ShowLoginPage()
        {
            Application.Current.MainPage = new NavigationPage(new WelcomePage(TinyIoCContainer.Current.Resolve<ISessionData>()));
        }

        /// <summary>
        /// Shows the login flow over the running main page; a sign-in then replaces the main page.
        /// </summary>
        public static void NavigateToLoginPage(INavigation navigation)
        {
            Navigate(navigation, new WelcomePage(TinyIoCContainer.Current.Resolve<ISessionData>()));
        }

        private static INavigation GetNavigation(INavigation navigation)
        {
            return Application.Current.MainPage is Content.Main.MainPage mainPage ? mainPage.Detail.Navigation : navigation;
        }
    }
}
