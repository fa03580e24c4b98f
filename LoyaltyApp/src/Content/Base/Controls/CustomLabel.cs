/*
 * Label subtype adding an integer FontSizeSP bindable value, default 0 and two-way; this class
 * never applies it to the label's own FontSize.
 */
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    public class CustomLabel : Label
    {
        public int FontSizeSP 
        { 
            get => (int)GetValue(FontSizeSPProperty); 
            set => SetValue(FontSizeSPProperty, value); 
        }

        public static readonly BindableProperty FontSizeSPProperty =
            BindableProperty.Create(nameof(FontSizeSP), typeof(int), typeof(CustomLabel), 0, BindingMode.TwoWay);
    }
}
