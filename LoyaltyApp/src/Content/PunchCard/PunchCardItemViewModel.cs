/*
 * Holds the punch card for one list item and opens its detail page once. OnOpen pushes a
 * PunchCardPage onto the navigation stack of the MainPage's Detail. A flag set before the push
 * blocks later opens until Initialize resets it.
 */
using LoyaltyApp.Infrastructure.Services.PunchCard;
using LoyaltyApp.Localization;
using System.Windows.Input;
using Xamarin.Forms;
using LoyaltyApp.Content.Main;

namespace LoyaltyApp.Content.PunchCard
{
    public class PunchCardItemViewModel : MelreVio.App.Content.ViewModels.ContentPageViewModelBase
    {
        private bool _IsOpenExecuted;

        public PunchCardItemViewModel()
        {
            Initialize();
        }

        public void Initialize()
        {
            _IsOpenExecuted = false;
        }

        public LoyaltyAppPunchCardModel LoyaltyAppPunchCard { get; set; }

        public ICommand OpenCommand => new Command(OnOpen);

        private async void OnOpen()
        {
            if (!_IsOpenExecuted)
            {
                // The flag is set before the await, so a second tap during the push does nothing.
                _IsOpenExecuted = true;
                if (Application.Current.MainPage is MainPage rootPage)
                {
                    await ((NavigationPage)rootPage.Detail).PushAsync(new PunchCardPage(LoyaltyAppPunchCard) { Title = ResourceStrings.LoyaltyCard });
                }
            }
        }
    }
}
