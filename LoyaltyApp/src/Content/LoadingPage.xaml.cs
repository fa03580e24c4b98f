/*
 * Shows a page bound to a new LoadingViewModel, pads its image's bottom by the status bar height,
 * and starts the view model's initialization on appearing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingPage : ContentPage
	{
        LoadingViewModel _ViewModel;
		public LoadingPage ()
		{
			InitializeComponent ();
            this.BindingContext = _ViewModel = new LoadingViewModel();
            this._ViewModel.ImageMargin = new Thickness(0, 0, 0, App.StatusBarHeight);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first.
            await this._ViewModel.Initialize();
        }
    }
}
