using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Droid.Renderers;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MultiLineLabel), typeof(CustomMultiLineLabelRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    public class CustomMultiLineLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var label = Element as MultiLineLabel;

            // SetLines makes the view exactly this many lines tall, not at most this many. With no
            // element (the label is detached), there is nothing to set.
            if (label != null)
            {
                Control.SetLines(label.Lines);
            }

            var multiLineLabel = e.NewElement as MultiLineLabel;
            // This runs after the base call, so a positive FontSizeSP overrides the Forms size and
            // scales with the system font setting.
            if (multiLineLabel != null && multiLineLabel.FontSizeSP > 0)
            {
                Control.SetTextSize(ComplexUnitType.Sp, multiLineLabel.FontSizeSP);
            }
        }
    }
}
