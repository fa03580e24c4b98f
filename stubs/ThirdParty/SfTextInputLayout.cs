// Stand-in for Syncfusion's SfTextInputLayout: a ContentView showing a Label with the Hint above
// the InputView and the TrailingView the caller sets.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ViewPosition
    {
        Inside
    }

    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));

        private readonly StackLayout _Layout = new StackLayout();
        private readonly Label _HintLabel = new Label();
        private View _InputView;
        private View _TrailingView;

        public SfTextInputLayout()
        {
            _HintLabel.SetBinding(Label.TextProperty, new Binding(nameof(Hint), source: this));
            _Layout.Children.Add(_HintLabel);
            Content = _Layout;
        }

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public View InputView
        {
            get => _InputView;
            set { _InputView = value; Build(); }
        }

        public View TrailingView
        {
            get => _TrailingView;
            set { _TrailingView = value; Build(); }
        }

        /// <summary>
        /// TrailingViewPosition and ContainerBackgroundColor are only stored in this stub and
        /// change nothing on screen, unlike Syncfusion, which uses them to place the trailing view
        /// and colour the input container.
        /// </summary>
        public ViewPosition TrailingViewPosition { get; set; }

        public Color ContainerBackgroundColor { get; set; }

        private void Build()
        {
            _Layout.Children.Clear();
            _Layout.Children.Add(_HintLabel);
            if (InputView != null)
                _Layout.Children.Add(InputView);
            if (TrailingView != null)
                _Layout.Children.Add(TrailingView);
        }
    }
}
