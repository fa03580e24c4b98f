/*
 * Backs the birthday step of manual account creation. It holds a bindable birthday, copies it onto
 * the session's current user when the save command runs, and then opens the mobile verification
 * page in add mode.
 */
namespace LoyaltyApp.Content.CreateManualLogin
{
    using LoyaltyApp.Infrastructure.Session;
    using LoyaltyApp.IOC;
    using LoyaltyApp.Content.MobileVerification;
    using System;
    using Xamarin.Forms;
    using MelreVio.App.Content.ViewModels;

    public class CreateUserBirthdayViewModel : ContentPageViewModelBase
    {
        private ISessionData _SessionData;
        private DateTime _Birthday;

        public CreateUserBirthdayViewModel(ISessionData sessionData)
        {
            // Starts at January 1 of the current year, so the bound date is not DateTime.MinValue.
            Birthday = new DateTime(DateTime.Now.Year, 1, 1);
            _SessionData = sessionData;
        }

        public DateTime Birthday
        {
            get { return _Birthday; }
            set
            {
                SetField(ref _Birthday, value, "Birthday");
            }
        }

        public System.Windows.Input.ICommand SaveBirthdayCommand
        {
            // A new Command wrapping OnSaveBirthday is built on every read.
            get { return new Command(OnSaveBirthday); }
        }

        public ImageSource LogoImage
        {
            get
            {
                return _SessionData.AppData.LoyaltyAppSetup.LogoImageSource;
            }
        }

        private async void OnSaveBirthday()
        {
            // With no current user the birthday is discarded, but navigation still happens.
            if (_SessionData.Account.CurrentUser != null)
            {
                _SessionData.Account.CurrentUser.Birthday = Birthday;
            }
            AppNavigation.Navigate(Application.Current.MainPage.Navigation, new MobileVerificationPage(_SessionData, MobileVerificationPageType.Add));
        }
    }
}
