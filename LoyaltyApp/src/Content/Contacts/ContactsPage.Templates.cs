				/*
				 * Builds in code the item templates for the contacts page. Each opening-hours item
				 * is a two-column grid with the day name and date on the left and a repeated list
				 * of hour entries on the right. Colors and fonts come from FindStaticResource,
				 * which looks in the page first and then in the application. The nested template
				 * classes hold the page in root and turn the page's template factories into
				 * content.
				 */
				using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using LoyaltyApp.Content.Base.Controls;

namespace LoyaltyApp.Content.Contacts {
	public partial class ContactsPage : global::MelreVio.App.Content.ContentPages.BaseContentPage {
		
		/// <summary>
		/// root must be set before LoadDataTemplate runs. Each call creates a new DataTemplate and
		/// inflates one new view from it.
		/// </summary>
		private class OpeningHoursTemplate {
			internal ContactsPage root;

			internal object LoadDataTemplate () {
				return root.CreateOpeningHoursTemplate ().CreateContent ();
			}
		}

		/// <summary>
		/// Works like OpeningHoursTemplate, but builds one useful-link item view from the page's
		/// link template.
		/// </summary>
		private class UsefulLinksTemplate {
			internal ContactsPage root;

			internal object LoadDataTemplate () {
				return root.CreateUsefulLinkItemTemplate ().CreateContent ();
			}
		}

		private DataTemplate CreateOpeningHoursTemplate () {
			return new DataTemplate (() => {
				var grid = new Grid {
					ColumnSpacing = 0d,
					RowSpacing = 0d,
					Margin = new Thickness (0d, 0d, 0d, 5d)
				};
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1d, GridUnitType.Star) });
				// The star weights 1 and 1.2 split the width about 45% to 55%, so the hours column
				// is slightly wider.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1.2d, GridUnitType.Star) });

				var dayLayout = new StackLayout { Spacing = 0d };
				Grid.SetColumn (dayLayout, 0);

				var dayNameLabel = new CustomLabel ();
				dayNameLabel.SetBinding (Label.TextProperty, "DayName");
				dayNameLabel.TextColor = HeaderTextColor;
				dayNameLabel.SetValue (CustomLabel.FontSizeSPProperty, 17);
				dayNameLabel.FontFamily = (string)FindStaticResource ("MediumFontFamily");
				dayNameLabel.Margin = new Thickness (0d, 5d, 5d, 5d);
				dayLayout.Children.Add (dayNameLabel);

				var dateLabel = new CustomLabel ();
				dateLabel.SetBinding (Label.TextProperty, "Date");
				dateLabel.TextColor = (Color)FindStaticResource ("SteelColor");
				dateLabel.SetValue (CustomLabel.FontSizeSPProperty, 14);
				dateLabel.Margin = new Thickness (0d, 5d, 5d, 5d);
				dayLayout.Children.Add (dateLabel);

				grid.Children.Add (dayLayout);

				var hoursLayout = new StackLayout { Spacing = 0d };
				Grid.SetColumn (hoursLayout, 1);

				var hoursRepeater = new global::MelreVio.App.Content.RepeaterView ();
				// Each element of the item's Hours collection becomes one label from the inner
				// template.
				hoursRepeater.SetBinding (global::MelreVio.App.Content.RepeaterView.ItemsSourceProperty, "Hours");
				hoursRepeater.SetValue (StackLayout.SpacingProperty, 0d);
				hoursRepeater.SetValue (global::MelreVio.App.Content.RepeaterView.ItemTemplateProperty, new DataTemplate (() => {
					var hoursLabel = new CustomLabel ();
					// Binding to "." shows the whole item, so every Hours element's text appears
					// directly.
					hoursLabel.SetBinding (Label.TextProperty, ".");
					hoursLabel.TextColor = (Color)FindStaticResource ("SteelColor");
					hoursLabel.SetValue (CustomLabel.FontSizeSPProperty, 16);
					hoursLabel.Margin = new Thickness (5d);
					return hoursLabel;
				}));
				hoursLayout.Children.Add (hoursRepeater);

				grid.Children.Add (hoursLayout);
				return grid;
			});
		}

		private object FindStaticResource (string key) {
			// A page-level entry overrides an application-level one with the same key.
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
