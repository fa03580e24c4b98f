/*
 * Swaps the label's native view for a new TextView whose AutoLinkMask is set to all, so web
 * addresses, email addresses and phone numbers in the text become tappable. Text, color, typeface
 * and size are copied once, each time the element changes.
 */
using Android.Content;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomHyperLinkLabel), typeof(CustomHyperLinkRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    public class CustomHyperLinkRenderer : LabelRenderer
    {
        public CustomHyperLinkRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var label = (CustomHyperLinkLabel)Element;

            // Element is null when the renderer is detached, so nothing is built then.
            if (label == null) return;

            var textView = new TextView(Context);

            textView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            textView.SetTextColor(label.TextColor.ToAndroid());
            textView.AutoLinkMask = MatchOptions.All;
            textView.Text = label.Text;
            // Control is still the view the base renderer made, so its typeface is read here
            // before SetNativeControl replaces it.
            textView.Typeface = Control.Typeface;
            textView.SetTextSize(ComplexUnitType.Dip, (float)label.FontSize);

            SetNativeControl(textView);
        }
    }
}
