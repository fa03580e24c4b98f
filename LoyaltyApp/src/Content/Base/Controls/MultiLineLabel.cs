using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// A label exactly Lines lines tall (the platform sets the line count).
    /// </summary>
    public class MultiLineLabel : CustomLabel
    {
        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create(nameof(Lines), typeof(int), typeof(MultiLineLabel), 1);

        public int Lines
        {
            get => (int)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }
    }
}
