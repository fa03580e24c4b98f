/*
 * Shows a reservation's booking summary: the constructor wraps the reservation in a view model
 * bound to the page, and each appearance reruns the view model's asynchronous initialization.
 */
namespace LoyaltyApp.Content.Booking
{
	using System;
	using System.Runtime.CompilerServices;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	
	[Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SummaryPage : LoyaltyApp.Content.Base.LoyaltyGeneralContentPage
	{
		
		private SummaryPageViewModel _ViewModel;
		
		public SummaryPageViewModel ViewModel
		{
			get
			{
				return this._ViewModel;
			}
			set
			{
				this._ViewModel = value;
				// Assigning the property also sets BindingContext, so replacing the view model
				// rebinds the page.
				this.BindingContext = _ViewModel;
			}
		}
		
		public SummaryPage(ReservationModel reservation)
		{
			ViewModel = new SummaryPageViewModel(reservation);
			this.InitializeComponent();
		}
		
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			// Runs after the base handler on every appearance, not just the first.
			await ViewModel.Initialize();
		}
	}
}
