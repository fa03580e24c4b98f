/*
 * Android renderer registered for CustomDatePicker: once the element attaches, it strips the
 * native picker's background, margins and padding, and applies FontSizeSP as a scaled-pixel text
 * size when that value is positive.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using LoyaltyApp.Content.Base.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(CustomDatePicker), typeof(LoyaltyApp.Droid.Renderers.CustomDatePickerRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
	public class CustomDatePickerRenderer : DatePickerRenderer
	{
		public CustomDatePickerRenderer(Context context) : base(context)
		{ }

		protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				Control.Background = null;

				// Copies the existing layout params so only the margins change, then applies them
				// to both the renderer view and the native control.
				var properties = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
				properties.SetMargins(0, 0, 0, 0);
				this.LayoutParameters = properties;
				Control.LayoutParameters = properties;

				Control.SetPadding(0, 0, 0, 0);
				this.SetPadding(0, 0, 0, 0);

				if (e.NewElement is CustomDatePicker datePicker)
				{
					// A zero or negative size keeps the platform default.
					if (datePicker.FontSizeSP > 0)
					{
						Control.SetTextSize(ComplexUnitType.Sp, datePicker.FontSizeSP);
					}
				}
			}
		}
	}
}
