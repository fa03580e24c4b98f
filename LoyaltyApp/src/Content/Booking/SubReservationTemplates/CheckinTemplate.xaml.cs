/*
 * A list cell that sizes its pin image from the screen width when built, and makes any image
 * raising the measure-invalidated event square.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Booking.SubReservationTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckinTemplate : ViewCell
    {
        public CheckinTemplate()
        {
            InitializeComponent();
            // The pin stays 7:1 wide to tall, e.g. a screen width of 420 gives 210 by 30.
            pinImage.WidthRequest = App.ScreenWidth / 2;
            pinImage.HeightRequest = App.ScreenWidth / 14;
        }

        private void Image_MeasureInvalidated(object sender, System.EventArgs e)
        {
            var image = sender as Image;
            if(image != null)
            {
                // Senders that are not an Image are ignored; a width of 420 gives 28 per side.
                var size = App.ScreenWidth / 15;
                image.WidthRequest = size;
                image.HeightRequest = size;
            }
        }
    }
}
