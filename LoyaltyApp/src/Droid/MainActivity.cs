using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Java.Interop;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;
using LoyaltyApp.Infrastructure.Session;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using TinyIoC;
using Xamarin.Forms.Platform.Android;

namespace LoyaltyApp.Droid
{
    /// <summary>
    /// The app's only activity. SingleTop, so a tapped notification reaches the running activity
    /// through OnNewIntent.
    /// </summary>
    [Activity(Label = "LoyaltyApp", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            var metrics = Resources.DisplayMetrics;
            App.ScreenWidth = (int)(metrics.WidthPixels / metrics.Density);
            App.ScreenHeight = (int)(metrics.HeightPixels / metrics.Density);
            App.StatusBarHeight = (int)(Resources.GetDimensionPixelSize(Resources.GetIdentifier("status_bar_height", "dimen", "android")) / metrics.Density);

            // FirebaseService posts to this channel; from Android 8.0 it must exist first.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                NotificationManager.FromContext(this).CreateNotificationChannel(new NotificationChannel(AppConstants.NotificationChannelName, "LoyaltyApp", NotificationImportance.Default));

            LoadApplication(new App());

            // A tap that started the app waits until loading has set up the push service.
            var intent = Intent;
            if (intent?.Extras != null)
                App.AfterInitializationAction = () => NotificationOpened(intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            NotificationOpened(intent);
        }

        /// <summary>
        /// Open popups take the back button first.
        /// </summary>
        public override void OnBackPressed()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync();
            else
                base.OnBackPressed();
        }

        /// <summary>
        /// The UI tests' back door: the visible menu as JSON.
        /// </summary>
        [Export("GetMenuItems")]
        public string GetMenuItems() => BackdoorMethodHelpers.GetMenuItems();

        /// <summary>
        /// FirebaseService put the title, the message and the custom data into the intent's extras.
        /// </summary>
        void NotificationOpened(Intent intent)
        {
            var extras = intent.Extras;
            if (extras == null)
                return;

            var customData = new Dictionary<string, string>();
            foreach (var key in extras.KeySet())
                customData[key] = extras.GetString(key);

            var notification = new OSNotification(extras.GetString("title"), extras.GetString("message"), customData);
            TinyIoCContainer.Current.Resolve<IPushNotificationsService>().PushNotificationReceived(notification, true);
        }
    }
}
