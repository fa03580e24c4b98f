/*
 * Wraps a text entry with a caption and a validation line as a reusable view: pages bind a
 * ValidatableObject<string> to Validation and set the look through the other bindable properties.
 * Each CLR property is only a typed wrapper over GetValue and SetValue of its BindableProperty, so
 * values from XAML, bindings or code all land in one store. The inner views read them back through
 * the binding context that the constructor points at this control.
 */
using LoyaltyApp.Infrastructure.Validations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// A caption (Placeholder, hidden when IsPlaceHolderVisible is false), an entry two-way bound
    /// to Validation.Value and a bottom line that turns red while Validation is not valid.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyEntry : ContentView
    {
        /// <summary>
        /// There is no default, so Validation is null until a page binds it, and until then the
        /// inner entry and line have no Value or validity to show.
        /// </summary>
        public static BindableProperty ValidationProperty = BindableProperty.Create("Validation", typeof(ValidatableObject<string>), typeof(LoyaltyEntry));
        public static BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(LoyaltyEntry));
        /// <summary>
        /// The default is true, so the caption shows unless a page turns it off.
        /// </summary>
        public static BindableProperty IsPlaceHolderVisibleProperty = BindableProperty.Create("IsPlaceHolderVisible", typeof(bool), typeof(LoyaltyEntry), true);
        public static BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(LoyaltyEntry), Keyboard.Default);
        public static BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(LoyaltyEntry), false);
        /// <summary>
        /// A default value must have the property's exact type: 0f and 16d match float and double,
        /// while a plain 0 or 16 is an int, which BindableProperty.Create rejects.
        /// </summary>
        public static BindableProperty LetterSpacingProperty = BindableProperty.Create("LetterSpacing", typeof(float), typeof(LoyaltyEntry), 0f);
        public static BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(LoyaltyEntry), 16d);
        public static BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(LoyaltyEntry));

        public LoyaltyEntry()
        {
            // InitializeComponent builds Content from the XAML, so it must run before Content is
            // used below.
            InitializeComponent();

            // The inner views bind to this control, while the control itself keeps the page's
            // context for its own bindings.
            Content.BindingContext = this;
        }

        /// <summary>
        /// XAML sets a value through the bindable property by its registered name, so each name
        /// string above must stay equal to its wrapper property's name.
        /// </summary>
        public ValidatableObject<string> Validation
        {
            get { return (ValidatableObject<string>)GetValue(ValidationProperty); }
            set { SetValue(ValidationProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public bool IsPlaceHolderVisible
        {
            get { return (bool)GetValue(IsPlaceHolderVisibleProperty); }
            set { SetValue(IsPlaceHolderVisibleProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public float LetterSpacing
        {
            get { return (float)GetValue(LetterSpacingProperty); }
            set { SetValue(LetterSpacingProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
    }
}
