// Stand-in for Syncfusion's SfSwitch: a ContentView showing a Label "On" or "Off". Its
// TapGestureRecognizer toggles IsOn (bound two-way by default), and each change moves the switch to
// the visual state of the same name, whose setters may set SwitchSettings.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum VisualType
    {
        Custom
    }

    public class OnState
    {
    }

    public class OffState
    {
    }

    /// <summary>
    /// The look of the switch in the state <typeparamref name="T"/>.
    /// </summary>
    public class DefaultSwitchSettings<T>
    {
        public Color ThumbBorderColor { get; set; }
        public double ThumbBorderWidth { get; set; }
        public Color ThumbColor { get; set; }
        public double ThumbHeightRequest { get; set; }
        public double ThumbWidthRequest { get; set; }
        public Color TrackBorderColor { get; set; }
        public double TrackBorderWidth { get; set; }
        public Color TrackColor { get; set; }
        public double TrackHeightRequest { get; set; }
        public double TrackWidthRequest { get; set; }
        public double TrackCornerRadius { get; set; }
    }

    public class SfSwitch : ContentView
    {
        public static readonly BindableProperty IsOnProperty =
            BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfSwitch)bindable).UpdateState());

        public static readonly BindableProperty SwitchSettingsProperty =
            BindableProperty.Create(nameof(SwitchSettings), typeof(object), typeof(SfSwitch));

        private readonly Label _Label = new Label { Text = "Off" };

        public SfSwitch()
        {
            Content = _Label;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => IsOn = IsOn != true;
            GestureRecognizers.Add(tap);
        }

        public bool? IsOn
        {
            get => (bool?)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        public object SwitchSettings
        {
            get => GetValue(SwitchSettingsProperty);
            set => SetValue(SwitchSettingsProperty, value);
        }

        public VisualType VisualType { get; set; }

        /// <summary>
        /// The caller adds the visual states before it adds the switch to a layout.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            UpdateState();
        }

        private void UpdateState()
        {
            _Label.Text = IsOn == true ? "On" : "Off";
            VisualStateManager.GoToState(this, _Label.Text);
        }
    }
}
