/*
 * Android renderer applied to every TimePicker; it zeroes the native control's left and top
 * padding and keeps its existing right and bottom padding.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.App;
using LoyaltyApp.Content.Base.Controls;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(TimePicker), typeof(LoyaltyApp.Droid.Renderers.CustomTimePickerRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    public class CustomTimePickerRenderer : TimePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // SetPadding takes left, top, right and bottom in that order, so only the first
                // two are cleared.
                Control.SetPadding(0, 0, Control.PaddingRight, Control.PaddingBottom);
            }
        }
    }
}
