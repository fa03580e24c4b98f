using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// An Image whose shape the platform fills with Foreground; Transparent, the default, leaves
    /// the picture untinted.
    /// </summary>
    public class ImageView : Image
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(ImageView), Color.Transparent);

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
    }
}
