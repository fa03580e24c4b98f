/*
 * Backs the page shown when the network or server is unavailable. The constructor sets Description
 * from the state it was given, and RefreshCommand rechecks the state, updating the text if it is
 * still bad. Once the state is OK, a page that is the app root initializes the session and opens
 * the main page or the login page. A page that was pushed onto a navigation stack is simply
 * popped.
 */
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Content.MobileVerification;
using LoyaltyApp.Infrastructure;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using System;
using System.Windows.Input;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.InternetConnection
{
    public class InternetConnectionViewModel : ContentPageViewModelBase
    {
        private ServerState _State;

        private string _Description;


        public InternetConnectionViewModel(ServerState state)
        {
            _State = state;

            setDescription();
        }

        public string Description
        {
            get => _Description;
            set => SetField(ref this._Description, value);
        }

        #region " Commands "

        /// <summary>
        /// A new Command is created on each read of this property, and each one wraps the same
        /// handler.
        /// </summary>
        public ICommand RefreshCommand => new Command(OnRefresh);

        private async void OnRefresh()
        {
            WorkStart(ResourceStrings.InternetConnectionPage__RefreshingState);

            _State = ExchangeSetup.GetNetworkAndServerState();

            if (_State == ServerState.OK)
            {
                // When this page is the root, the session is initialized here with the fresh state
                // before the start page is chosen.
                if (Application.Current.MainPage is InternetConnectionPage)
                {
                    ISessionData sessionData = TinyIoCContainer.Current.Resolve<ISessionData>();

                    await sessionData.Initialize(_State);

                    bool loggedIn = sessionData.Account.IsUserStoredInSession;

                    // A stored user must also sign in successfully; a failed sign-in is then
                    // treated the same as having no stored user.
                    if (loggedIn)
                        loggedIn = await sessionData.Account.SignIn();

                    if (loggedIn)
                        Application.Current.MainPage = new MainPage();
                    else
                        if (sessionData.AppData.AllowAnonymous)
                    {
                        // Apps that allow anonymous use open the main page without a user;
                        // otherwise the login page is shown.
                        Application.Current.MainPage = new MainPage();
                    }
                    else
                        AppNavigation.ShowLoginPage();

                }
                else
                {
                    MainPage mainPage = Application.Current.MainPage as MainPage;

                    // Inside the main page, this page sits on the Detail navigation stack, so it
                    // is popped from there.
                    if (mainPage != null)
                        await ((NavigationPage)mainPage.Detail).PopAsync();
                    else
                    {
                        NavigationPage navigationPage = Application.Current.MainPage as NavigationPage;

                        if (navigationPage != null)
                            await navigationPage.PopAsync();
                    }


                }
            }
            else
                setDescription();

            WorkEnded();
        }


        #endregion
        /// <summary>
        /// InternetConnectionMising selects the no-connection text; every other state, OK included,
        /// shows the server-unavailable text.
        /// </summary>
        private void setDescription()
        {
            if (_State == ServerState.InternetConnectionMising)
                Description = ResourceStrings.InternetConnectionPage_NoInternetConnection;
            else
                Description = ResourceStrings.InternetConnectionPage_ServerIsTemporaryUnavailable;
        }
    }
}
