/*
 * Page that hosts the punch card list. It creates its view model from the session data and binds
 * it. Each time the page appears, it loads or refreshes the cards. GoToItem lets a caller open one
 * card by its guid, after making sure the cards are loaded.
 */
using System;
using System.Threading.Tasks;
using MelreVio.App.Content;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.PunchCard;
using LoyaltyApp.Infrastructure.Session;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.PunchCard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PunchCardItemContainerPage : LoyaltyTrackingContentPage, IPageNotification
    {
        private PunchCardItemContainerViewModel _ViewModel;

        public PunchCardItemContainerViewModel ViewModel
        {
            get => _ViewModel;
            // Setting the view model also makes it the binding context, so the XAML bindings
            // follow any replacement.
            set => BindingContext = _ViewModel = value;
        }

        public PunchCardItemContainerPage(ISessionData sessionData)
        {
            InitializeComponent();

            this.ViewModel = new PunchCardItemContainerViewModel(sessionData);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ViewModel.Initialize(false);
        }

        public async Task GoToItem(Guid guid)
        {
            // Initialize passes true here to request a fresh fetch, but only when no cards are
            // loaded yet.
            await ViewModel?.Initialize(true);
            await ViewModel?.GoToPunchCard(guid);
        }
    }
}
