/*
 * Provides the forgot-password screen. The page creates its view model from the session data and
 * binds to it. The view model's command takes the verification type chosen in the view and
 * navigates to the verification page, handing on the same session data.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Content.Base;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Session;
using System.Windows.Input;
using LoyaltyApp.IOC;

namespace LoyaltyApp.Content.ManualLogin
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPasswordPage : LoyaltyContentPage
	{
		ForgotPasswordPageViewModel _ViewModel;
		public ForgotPasswordPageViewModel ViewModel
		{
			get => _ViewModel;
			// One assignment updates the field and BindingContext together, so the XAML bindings
			// switch to the new view model at once.
			set => BindingContext = _ViewModel = value;
		}

		public ForgotPasswordPage(ISessionData sessionData)
		{
			InitializeComponent();
			ViewModel = new ForgotPasswordPageViewModel(sessionData);
		}
	}

	public class ForgotPasswordPageViewModel : ContentPageViewModelBase
	{
	    private ISessionData _SessionData;

        public ForgotPasswordPageViewModel(ISessionData sessionData)
        {
            this._SessionData = sessionData;
        }

        public ICommand ChooseSendingMethodCommand
		{
			get
			{
				// Each read of this property returns a new Command. The view must pass a
				// ForgotPasswordVerificationType as the command parameter.
				return new Command<ForgotPasswordVerificationType>(OnChooseSendingMethod);
			}
		}

		async void OnChooseSendingMethod(ForgotPasswordVerificationType type)
		{
		    // Navigation runs on the current MainPage's Navigation rather than this page's own,
		    // and the session data is passed along to the next page.
		    AppNavigation.Navigate(Application.Current.MainPage.Navigation, new ForgotPasswordVerificationPage(type, this._SessionData));
		}
	}
}
