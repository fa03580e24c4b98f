/*
 * Welcome screen whose constructor builds a WelcomeViewModel from the session data and binds it,
 * and whose button handlers resize borders from App.ScreenWidth whenever a button's measure is
 * invalidated.
 */
using System;

using MelreVio.App.Content.Controls;
using LoyaltyApp.Infrastructure.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WelcomePage : Base.LoyaltyTrackingContentPage
	{
		private WelcomeViewModel _ViewModel;

		/// <summary>
		/// Setting this also replaces the page's BindingContext, so the XAML bindings follow
		/// whichever view model was assigned last.
		/// </summary>
		public WelcomeViewModel ViewModel {
			get { return _ViewModel; }
            set { BindingContext = _ViewModel = value; }
		}

        public WelcomePage(ISessionData sessionData)
        {
			InitializeComponent();
            ViewModel = new WelcomeViewModel(sessionData);
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
        /// <summary>
        /// With App.ScreenWidth at 400, the radius becomes 2 and the thickness 4.
        /// </summary>
        void ManualButton_MeasureInvalidated(object sender, EventArgs e)
        {
          (sender as MelreVioButton).BorderRadius = App.ScreenWidth / 200;
          (sender as MelreVioButton).BorderThickness = App.ScreenWidth / 100;
        }

        void FacebookButton_MeasureInvalidated(object sender, EventArgs e)
        {
            (sender as MelreVioButton).BorderRadius = App.ScreenWidth / 200;
        }
    }
}
