/*
 * Lets a CustomLabel set its text size in sp through FontSizeSP, overriding the size the base
 * label renderer applied.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                var label = e.NewElement as CustomLabel;
                // A FontSizeSP of zero or less leaves the base renderer's size in place; sp sizes
                // follow the user's system font scale.
                if (label != null && label.FontSizeSP > 0)
                {
                    Control.SetTextSize(ComplexUnitType.Sp, label.FontSizeSP);
                }
            }
        }
    }
}
