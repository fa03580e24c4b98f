/*
 * A list cell that sizes its pin image from the app's screen width, then makes an image square
 * whenever that image's measure is invalidated.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Localization;
using LoyaltyApp.Content.Booking;

namespace LoyaltyApp.Content.Booking.SubReservationTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegularSubReservationTemplate : ViewCell
    {
        public RegularSubReservationTemplate()
        {
            InitializeComponent();

            // Half the screen wide and a fourteenth tall, so a width of 420 gives 210 by 30.
            pinImage.WidthRequest = App.ScreenWidth / 2  ;
            pinImage.HeightRequest = App.ScreenWidth / 14;

        }
        void Image_MeasureInvalidated(object sender, EventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                // Width and height are both a fifteenth of the screen width. If pinImage raises
                // this event, this size replaces the one set in the constructor.
                var w = App.ScreenWidth / 15;
                image.WidthRequest = w;
                image.HeightRequest = w;
            }
        }
    }
}
