/*
 * Hosts a web view whose content comes from ExorLivePageViewModel. The constructor creates and
 * binds the view model. Each time the page appears, the view model fetches an access token and
 * sets the link. A completed navigation then clears any busy indicator the view model started
 * while loading.
 */
using System;
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Infrastructure.Services.ExorLive;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.ExorLive
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExorLivePage : BaseContentPage
    {
        private ExorLivePageViewModel _ViewModel;
        public ExorLivePageViewModel ViewModel
        {
            get => _ViewModel;
            // Assigning the view model also sets BindingContext, so the XAML bindings follow
            // whichever view model is assigned.
            set => BindingContext = _ViewModel = value;
        }

        public ExorLivePage(ISessionData sessionData)
        {
            InitializeComponent();

            ViewModel = new ExorLivePageViewModel(sessionData);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not only the first, so the token lookup and WebLink
            // assignment repeat whenever the page returns to view.
            await ViewModel.Initialize();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // IsBusy is only set by Initialize when no token was held yet, so later navigations
            // find it false and skip WorkEnded.
            if (ViewModel.IsBusy)
                ViewModel.WorkEnded();

        }
    }
}
