/*
 * Turns a Label into a tappable link: one TapGestureRecognizer, added in the constructor, follows
 * the label's own Command and CommandParameter through bindings.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace MelreVio.App.Content
{
    /// <summary>
    /// A Label that runs <see cref="Command"/> with <see cref="CommandParameter"/> when tapped
    /// (through its TapGestureRecognizer).
    /// </summary>
    public class TextLink : Label
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TextLink));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TextLink));

        public TextLink()
        {
            var tap = new TapGestureRecognizer();
            // Source this binds to the label's properties rather than its BindingContext, so
            // setting or binding Command after construction still reaches the recognizer; an unset
            // CommandParameter passes null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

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
    }
}
