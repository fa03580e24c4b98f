/*
 * Android renderer registered for every Entry, not only CustomEntry: it removes the native padding
 * and background, and for a CustomEntry it also blocks typing when IsReadonly is set and applies a
 * positive LetterSpacing.
 */
using Android.Graphics;
using Android.Widget;
using LoyaltyApp.Content.Base.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(Entry), typeof(LoyaltyApp.Droid.Renderers.CustomEntryRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
	public class CustomEntryRenderer : EntryRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);
			if (Control != null)
			{
				Control.SetPadding(0, 0, 0, 0);
				Control.Background = null;
				if (e.NewElement is CustomEntry entry)
				{
					if (entry.IsReadonly)
					{
						this.Control.InputType = Android.Text.InputTypes.Null;
					}

					// Zero or less keeps the platform letter spacing.
					if (entry.LetterSpacing > 0)
					{
						this.Control.LetterSpacing = entry.LetterSpacing;
					}
				}
			}
		}
	}
}
