/*
 * Swaps the control's single Content between two views. All three bindable properties share one
 * changed callback, so a change to either side or to the flag decides again which view is shown.
 */
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// Shows FrontView, or BackView while IsFlipped is true.
    /// </summary>
    public class XNFlipView : ContentView
    {
        public static readonly BindableProperty FrontViewProperty =
            BindableProperty.Create(nameof(FrontView), typeof(View), typeof(XNFlipView), propertyChanged: OnSideChanged);

        public static readonly BindableProperty BackViewProperty =
            BindableProperty.Create(nameof(BackView), typeof(View), typeof(XNFlipView), propertyChanged: OnSideChanged);

        public static readonly BindableProperty IsFlippedProperty =
            BindableProperty.Create(nameof(IsFlipped), typeof(bool), typeof(XNFlipView), false, propertyChanged: OnSideChanged);

        public View FrontView
        {
            get => (View)GetValue(FrontViewProperty);
            set => SetValue(FrontViewProperty, value);
        }

        public View BackView
        {
            get => (View)GetValue(BackViewProperty);
            set => SetValue(BackViewProperty, value);
        }

        public bool IsFlipped
        {
            get => (bool)GetValue(IsFlippedProperty);
            set => SetValue(IsFlippedProperty, value);
        }

        /// <summary>
        /// This runs after the new value is stored, so reading the properties sees it, and a null
        /// chosen side leaves the control empty. For example, setting BackView while IsFlipped is
        /// false assigns FrontView again and changes nothing visible.
        /// </summary>
        private static void OnSideChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var flipView = (XNFlipView)bindable;
            flipView.Content = flipView.IsFlipped ? flipView.BackView : flipView.FrontView;
        }
    }
}
