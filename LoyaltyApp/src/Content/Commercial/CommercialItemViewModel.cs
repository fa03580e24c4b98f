/*
 * Backs one commercial offer item, exposing its image URL and a command that pushes a
 * CommercialPage for the offer onto the main page's detail navigation stack; a flag lets that open
 * run only once until Initialize resets it.
 */
using LoyaltyApp.Infrastructure.Services.Commercial;
using LoyaltyApp.Localization;
using System;
using MelreVio.App.Content.ViewModels;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Commercial
{
    public class CommercialItemViewModel: ContentPageViewModelBase
    {
        private bool _IsOpenExecuted;

        public CommercialItemViewModel()
        {
            Initialize();
        }

        public void Initialize()
        {
            _IsOpenExecuted = false;
        }

        public LoyaltyAppCommercialModel LoyaltyAppCommercial { get; set; }

        public string Image
        {
            get
            {
                return LoyaltyAppCommercial.ImageUrl;
            }
        }

        public System.Windows.Input.ICommand OpenCommand
        {
            get
            {
                return new Command(() => OnOpen());
            }
        }

        private async void OnOpen()
        {
            if (!_IsOpenExecuted)
            {
                // Set before the push is awaited, so repeated taps cannot open duplicate pages.
                _IsOpenExecuted = true;
                // The flag stays set even when no push happens here.
                if (Application.Current.MainPage is Main.MainPage mainPage)
                {
                    await ((NavigationPage)mainPage.Detail).PushAsync(new CommercialPage(LoyaltyAppCommercial) { Title = ResourceStrings.Offer });
                }
            }
        }
    }
}
