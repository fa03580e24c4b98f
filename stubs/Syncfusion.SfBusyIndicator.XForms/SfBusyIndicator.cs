// Stand-in for Syncfusion's SfBusyIndicator (Syncfusion.SfBusyIndicator.XForms): a ContentView whose
// ActivityIndicator runs while IsBusy is true.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        Box,
        ECG
    }

    public enum TitlePlacement
    {
        None
    }

    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), Color.Default);

        public SfBusyIndicator()
        {
            var indicator = new ActivityIndicator();
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
            indicator.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(TextColor), source: this));
            Content = indicator;
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// TitlePlacement, AnimationType and the view box sizes are only stored, as this stub
        /// always shows a plain ActivityIndicator, unlike Syncfusion's, which draws the chosen
        /// animation.
        /// </summary>
        public TitlePlacement TitlePlacement { get; set; }

        public AnimationTypes AnimationType { get; set; }

        public double ViewBoxWidth { get; set; }

        public double ViewBoxHeight { get; set; }
    }
}
