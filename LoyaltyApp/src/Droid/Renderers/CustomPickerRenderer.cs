/*
 * Strips the picker's native box. The background drawable is removed, and margins and padding are
 * zeroed on both the renderer view and its native control, so the picker sits flush in its layout.
 * A positive FontSizeSP sets the text size in sp.
 */
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Droid.Renderers;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;

                // Copies the control's current layout params so its width and height are kept
                // while only the margins change.
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);

                LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;

                Control.SetPadding(0, 0, 0, 0);
                SetPadding(0, 0, 0, 0);

                var picker = e.NewElement as CustomPicker;
                if (picker != null && picker.FontSizeSP > 0)
                {
                    Control.SetTextSize(ComplexUnitType.Sp, picker.FontSizeSP);
                }
            }
        }
    }
}
