/*
 * A ContentView whose tap is wired once, in the constructor, to its own Command and
 * CommandParameter bindable properties, so a command or parameter bound or set later is picked up
 * by the same recognizer. The colour and border properties carry defaults of Color.Default and 0
 * and are only stored here.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace MelreVio.App.Content.Controls
{
    /// <summary>
    /// A button around any content: a tap (through its TapGestureRecognizer) runs
    /// <see cref="Command"/> with <see cref="CommandParameter"/>. Color is its fill; the border
    /// properties describe its outline.
    /// </summary>
    public class MelreVioButton : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MelreVioButton));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MelreVioButton));

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(MelreVioButton), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(MelreVioButton), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(MelreVioButton), 0d);

        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create(nameof(BorderRadius), typeof(double), typeof(MelreVioButton), 0d);

        public MelreVioButton()
        {
            var tap = new TapGestureRecognizer();
            // The binding source is the button itself, not its BindingContext, so the recognizer
            // follows this button's Command even when the surrounding page binds a view model.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            // With no CommandParameter set, the command receives null.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// These wrappers read and write the bindable properties, so XAML bindings and code setters
        /// share one stored value.
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public double BorderRadius
        {
            get => (double)GetValue(BorderRadiusProperty);
            set => SetValue(BorderRadiusProperty, value);
        }
    }
}
