/*
 * Shows a list of reservations from a view model that is created in the constructor and
 * initialized again each time the page appears. Selecting an item in the list opens a detail page
 * for that reservation on the main page's detail navigation stack.
 */
using System;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Localization;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking
{
    public partial class BookingsPage : LoyaltyGeneralContentPage
    {
        private BookingsPageViewModel _ViewModel;
        public BookingsPageViewModel ViewModel
        {
            get => _ViewModel;
            // Setting the property also makes the new view model the page's binding context.
            set => BindingContext = _ViewModel = value;
        }
        public BookingsPage()
        {
            ViewModel = new BookingsPageViewModel();
            InitializeComponent();
            // The width is 231/333 of the screen width, and the height keeps a 116:124 ratio; for
            // a 333-wide screen that gives 231 by about 216.
            warningImage.WidthRequest = App.ScreenWidth * 231 / 333;
            warningImage.HeightRequest = warningImage.WidthRequest * 116 / 124;

            reservationList.SelectionChanged += ReservationList_SelectionChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, including a return from a reservation's detail page.
            await ViewModel.Initialize();
        }
         
        private async void ReservationList_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
          
            ReservationModel booking = reservationList.SelectedItem as ReservationModel;
            // When the main page is not a MainPage, the selection opens nothing.
            if (Xamarin.Forms.Application.Current.MainPage is MainPage mp)
            {

                await (mp.Detail as NavigationPage).PushAsync(new BookingPage(booking));
            }

        }

    }
}
