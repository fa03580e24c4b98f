/*
 * Tints an ImageView's picture with its Foreground color. The tint is set when the element changes
 * and again whenever Foreground or Source changes. A Transparent foreground means no tint, and any
 * filter already on the native view is cleared.
 */
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Droid.Renderers;
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ImageView), typeof(ImageViewRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    /// <summary>
    /// Image view renderer.
    /// </summary>
    public class ImageViewRenderer : ImageRenderer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoyaltyApp.Droid.Renderers.ImageViewRenderer"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public ImageViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            SetTint();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only these two properties re-run SetTint; any other property change keeps the
            // current filter.
            if (e.PropertyName == LoyaltyApp.Content.Base.Controls.ImageView.ForegroundProperty.PropertyName || e.PropertyName == Image.SourceProperty.PropertyName)
            {
                SetTint();
            }
        }

        private void SetTint()
        {
            // Either one can be null while elements change, and then the method does nothing.
            if (Control == null || Element == null)
            {
                return;
            }
            if (((LoyaltyApp.Content.Base.Controls.ImageView)Element).Foreground.Equals(Xamarin.Forms.Color.Transparent))
            {
                if (Control.ColorFilter != null)
                {
                    Control.ClearColorFilter();
                }
                return;
            }
            // SrcIn keeps the image's alpha and replaces its colors with Foreground: an opaque
            // black pixel becomes the foreground color, and a fully transparent pixel stays
            // transparent.
            var filter = new PorterDuffColorFilter(((LoyaltyApp.Content.Base.Controls.ImageView)Element).Foreground.ToAndroid(), PorterDuff.Mode.SrcIn);
            Control.SetColorFilter(filter);
        }
    }
}
