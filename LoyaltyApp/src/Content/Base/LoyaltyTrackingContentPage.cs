/*
 * Page that logs an analytics view-displayed event under its TrackingName each time it appears.
 * IAnalyticsService is resolved from the TinyIoC container on each appearance.
 */
using Xamarin.Forms;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Infrastructure.Analytics;
using TinyIoC;

namespace LoyaltyApp.Content.Base
{
    public class LoyaltyTrackingContentPage : LoyaltyContentPage
    {
        /// <summary>
        /// Bindable, so XAML can set the name; the null default means nothing is logged.
        /// </summary>
        public static readonly BindableProperty TrackingNameProperty = BindableProperty.Create("TrackingName", typeof(string), typeof(LoyaltyTrackingContentPage), default(string));

        public string TrackingName
        {
            get { return (string)GetValue(TrackingNameProperty); }
            set { SetValue(TrackingNameProperty, value); }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var analyticsService = TinyIoCContainer.Current.Resolve<IAnalyticsService>();

            // Logging is skipped when the name is empty or the resolved service is null.
            if (!string.IsNullOrEmpty(TrackingName) && analyticsService != null)
            {
                analyticsService.LogViewDisplayed(TrackingName);
            }
        }
    }
}
