/*
 * Entry subtype adding two bindable values, IsReadonly and LetterSpacing, kept in the bindable
 * property store; nothing in this class reads them to change how the entry behaves.
 */
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    public class CustomEntry : Entry
    {
        public bool IsReadonly
        {
            get => (bool)GetValue(IsReadonlyProperty);
            set => SetValue(IsReadonlyProperty, value);
        }

        public float LetterSpacing
        {
            get => (float)GetValue(LetterSpacingProperty);
            set => SetValue(LetterSpacingProperty, value);
        }

        /// <summary>
        /// Defaults to false and binds two-way, so a bound source gets changes made on the control.
        /// </summary>
        public static readonly BindableProperty IsReadonlyProperty =
            BindableProperty.Create(nameof(IsReadonly), typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.Create(nameof(LetterSpacing), typeof(float), typeof(CustomEntry), 0f, BindingMode.TwoWay);
    }
}
