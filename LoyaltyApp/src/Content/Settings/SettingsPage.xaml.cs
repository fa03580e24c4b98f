/*
 * Backs the settings screen: the constructor builds and binds a SettingsViewModel from the session
 * data and clears the account's pending update model. Each time the page appears, it fills the
 * view model from the session. Gender, full name and birthday come from the update model when one
 * is set, otherwise from the current user. The gender picker's callback writes later selections
 * back into the view model.
 */
using MelreVio.App.Content;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : Base.LoyaltyContentPage
    {
        /// <summary>
        /// View Model.
        /// </summary>
        SettingsViewModel _ViewModel;

        /// <summary>
        /// The session data.
        /// </summary>
        ISessionData _SessionData;

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public SettingsViewModel ViewModel
        {
            get { return _ViewModel; }
            set
            {
                // Assigning BindingContext in the same step as the field keeps the XAML bindings
                // pointed at the current view model.
                BindingContext = _ViewModel = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPage" /> class.
        /// </summary>
        public SettingsPage(ISessionData sessionData)
        {
            InitializeComponent();
            ViewModel = new SettingsViewModel(sessionData);

            _SessionData = sessionData;
            // With UpdateModel null, OnAppearing shows the current user's stored values until
            // UpdateModel is set again.
            _SessionData.Account.UpdateModel = null;
        }

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.WorkStart(
                ResourceStrings.WorkStart_LoadingInformation);

            // If UpdateModel is null, the null-conditional yields null and ?? falls back to the
            // current user's value. Full name and birthday below follow the same rule.
            ViewModel.Gender = _SessionData.Account.UpdateModel?.Gender
                ?? _SessionData.Account.CurrentUser.Gender;

            // The picker receives the starting gender plus a callback, so later picks reach
            // ViewModel_GenderChanged.
            LoyaltyGenderPicker.Initialize(
                ViewModel.Gender,
                this.ViewModel_GenderChanged);

            // Prepare the initial view of objects.
            ViewModel.FullName.Value = _SessionData.Account.UpdateModel?.FullName
                ?? _SessionData.Account.CurrentUser.FullName;

            ViewModel.Birthday = 
                _SessionData.Account.UpdateModel?.Birthday
                ?? _SessionData.Account.CurrentUser.Birthday;

            // Phone number and email ignore UpdateModel and always come from the current user.
            ViewModel.PhoneNumber = _SessionData.Account.CurrentUser.PhoneNumber;
            ViewModel.Email = _SessionData.Account.CurrentUser.Email;

            ViewModel.IsManualLoginType = 
                _SessionData.Account.CurrentUserAuthentication.LoginType
                == LoginSetupType.Manual;
            
            // Pairs with the WorkStart call at the top of this method.
            ViewModel.WorkEnded();
        }

        /// <summary>
        /// View Model gender changed.
        /// </summary>
        private void ViewModel_GenderChanged(GenderType gender)
        {
            ViewModel.Gender = gender;
        }
    }
}
