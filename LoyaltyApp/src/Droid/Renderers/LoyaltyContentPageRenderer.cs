using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.App;
using LoyaltyApp.Droid.Renderers;

[assembly: ExportRenderer(typeof(Page), typeof(LoyaltyContentPageRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    /// <summary>
    /// Registered for Page, so it applies to every page in the app.
    /// </summary>
    public class LoyaltyContentPageRenderer : PageRenderer
    {
        /// <summary>
        /// Pages share the activity's window, so it keeps resizing while any of them is attached.
        /// </summary>
        private static int _AttachedPages;

        public LoyaltyContentPageRenderer(Context context) : base(context) { }

        /// <summary>
        /// Pages resize above the keyboard while attached and go back to AdjustNothing when the last
        /// one detaches. A context that isn't an Activity is skipped.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            _AttachedPages++;
            (Context as Activity)?.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if (--_AttachedPages == 0)
                (Context as Activity)?.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustNothing);
        }
    }
}
