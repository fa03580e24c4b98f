/*
 * Turns incoming Firebase Cloud Messaging traffic into app notifications and registers the device
 * with an Azure Notification Hub. Each received message is normalized into an OSNotification, then
 * either shown as a system notification when the app is not in the foreground or handed to the
 * IPushNotificationsService resolved from TinyIoC. Each new FCM token sets App.DeviceGuid, informs
 * the current account session, and re-registers the device and its three templates under the same
 * tags.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.PushNotifications.Messages;
using LoyaltyApp.Infrastructure.Session;
using System.Collections.Generic;
using TinyIoC;
using WindowsAzure.Messaging;


namespace LoyaltyApp.Droid.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService

    {
        // Only messages whose data map carries both "title" and "message" keys can take the
        // data-only branch, since those keys are indexed directly.
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            string title = string.Empty;
            string body = string.Empty;
            IDictionary<string, string> payload = null;

            if (message.GetNotification() != null)
            {
                title = message.GetNotification().Title;
                body = message.GetNotification().Body;
                payload = message.Data;
            }                
            else
            {                
                title = message.Data["title"];
                body = message.Data["message"];
                payload = message.Data;
            }

            var notification = new OSNotification(title, body, payload);


            // The foreground check is made per message, so the same payload can become a tray
            // notification or an in-app event depending on the app state at arrival.
            if (IsApplicationInTheBackground())
                SendLocalNotification(notification);                      
            else
                SendMessageToPushNotificationService(notification);  
        }


        public override void OnNewToken(string token)
        {
            SendRegistrationToServer(token);            
        }

        private void SendLocalNotification(OSNotification notification)
        {
            // ClearTop brings an existing MainActivity to the top instead of stacking a new one,
            // and the extras carry the title, message and every custom data pair for it to read.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);

            intent.PutExtra("title", notification.Title);
            intent.PutExtra("message", notification.Message);

            foreach (var extra in notification.CustomData)            
                intent.PutExtra(extra.Key, extra.Value);

            // The pending intent of an earlier, unopened message is reused; it takes this message's
            // extras.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            var notificationBuilder = new NotificationCompat.Builder(this, AppConstants.NotificationChannelName)
                .SetContentTitle(notification.Title)
                .SetSmallIcon(Resource.Drawable.notification_icon)
                .SetContentText(notification.Message)
                .SetAutoCancel(true)
                .SetShowWhen(false)                
                .SetContentIntent(pendingIntent);

            // Channels exist only from Android 8.0 (API 26), so older versions skip setting the
            // channel id.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                notificationBuilder.SetChannelId(AppConstants.NotificationChannelName);

            var notificationManager = NotificationManager.FromContext(this);

            // The fixed id 0 makes each new notification replace the one already shown, so at most
            // one from this service is visible.
            notificationManager.Notify(0, notificationBuilder.Build());
        }

        private void SendMessageToPushNotificationService(OSNotification notification)
        {
            // Resolution happens per message, so the service must already be registered in the
            // container whenever a foreground message arrives.
            var pushNotificationsService = TinyIoCContainer.Current.Resolve<IPushNotificationsService>();

            pushNotificationsService.PushNotificationReceived(notification, false);
        }

        private void SendRegistrationToServer(string token)
        {
            try
            {

                //  Set the Device Guid for the App
                App.DeviceGuid = token.ToGuid();

                //  Notify the session's AccountSession that the device guid has been received
                if (TinyIoCContainer.Current.CanResolve<ISessionData>())
                    TinyIoCContainer.Current.Resolve<ISessionData>().Account?.NewDeviceGuidReceived();

               
                // The shared "default" tag and the per-device guid tag go on the native
                // registration and on every template, so the hub can target all devices or just
                // this one.
                var tags = new[] { "default", App.DeviceGuid.ToString() };

                // Register the device with the Notification Hub
                var hub = new NotificationHub(AppConstants.NotificationHubName, AppConstants.ListenConnectionString, this);
                // The native registration yields the PNS handle that all three template
                // registrations reuse.
                var nativeRegistration = hub.Register(token, tags);
                var pnsHandle = nativeRegistration.PNSHandle;


                // Register Templates
                hub.RegisterTemplate(pnsHandle, 
                    "defaultTemplate", 
                    AppConstants.FCMTemplateBodySimple,
                    tags);

                hub.RegisterTemplate(pnsHandle,
                    "typeTemplate",
                    AppConstants.FCMTemplateBodyWithType,
                    tags);                    

                hub.RegisterTemplate(pnsHandle,
                    "guidTemplate",
                    AppConstants.FCMTemplateBodyWithGuid,
                    tags);                                    
            }
            catch (System.Exception ex)
            {                
                // Any failure in the registration steps is only logged, so a partial registration
                // (native done, some templates not) can remain.
                Android.Util.Log.Error(AppConstants.DebugTag, "Error registering device: " + ex.Message);
            }
        }

        private bool IsApplicationInTheBackground()
        {
            var info = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(info);

            return info.Importance != Importance.Foreground;
        }
    }
}
