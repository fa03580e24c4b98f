/*
 * Shows a reservation: the constructor wraps it in a view model that becomes the binding context,
 * sizes the QR code from screen width, and hands each sub-reservation a callback that scrolls the
 * list to that item. Image measure events resize images to a square a fifteenth of screen width.
 */
using System;
using MelreVio.App.Core.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Booking.SubReservationTemplates;

namespace LoyaltyApp.Content.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingPage : LoyaltyGeneralContentPage
    {
        private BookingPageViewModel _ViewModel;
        public BookingPageViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                _ViewModel = value;
                // Assigning BindingContext here keeps the XAML bindings on whichever view model is
                // current.
                BindingContext = value;
            }
        }

        public BookingPage(ReservationModel model)
        {
            ViewModel = new BookingPageViewModel(model);
            InitializeComponent();
            // Integer arithmetic, e.g. a width of 360 gives 360*35/120 = 105.
            int SIZE = (App.ScreenWidth * 35) / 120;
            QRCode.HeightRequest = SIZE;
            QRCode.WidthRequest = SIZE;
            if (ViewModel.Reservation?.SubReservations != null)
                ViewModel.Reservation.SubReservations.ForEach(x => x.FocusSubreservation = FocusSubreservation);
        }

        public void FocusSubreservation(SubReservationModel model)
        {
            if (model != null)
            {
                int index = subReservationList.DataSource.DisplayItems.IndexOf(model);
                // A non-sticky header takes row 0, so item index 2 scrolls to row 3.
                int offset = subReservationList.HeaderTemplate != null && !subReservationList.IsStickyHeader ? 1 : 0;
                var rowIndex = index + offset;
                subReservationList.LayoutManager.ScrollToRowIndex(rowIndex, true);
            }
        }

        void Image_MeasureInvalidated(object sender, EventArgs e)
        {
            if (sender is Image)
            {
                Image element = (Image)sender;
                // A width of 360 gives 24.
                int HEIGHT = App.ScreenWidth / 15;
                element.WidthRequest = HEIGHT;
                element.HeightRequest = HEIGHT;
            }
        }
    }
}
