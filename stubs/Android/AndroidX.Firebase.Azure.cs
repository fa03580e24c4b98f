// Stand-in for the AndroidX.Core (NotificationCompat), Firebase Messaging and Azure Notification Hubs
// bindings: the members the app calls. Nothing is sent anywhere: the device delivers messages and
// tokens, and hub registrations go to the log.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Util;

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public class Builder
        {
            readonly Notification _Notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _Notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) { _Notification.Title = title; return this; }

            public Builder SetContentText(string text) { _Notification.Text = text; return this; }

            public Builder SetSmallIcon(int icon) { _Notification.SmallIcon = icon; return this; }

            public Builder SetAutoCancel(bool autoCancel) { _Notification.AutoCancel = autoCancel; return this; }

            /// <summary>
            /// The tray here shows no times.
            /// </summary>
            public Builder SetShowWhen(bool show) => this;

            public Builder SetContentIntent(PendingIntent intent) { _Notification.ContentIntent = intent; return this; }

            public Builder SetChannelId(string channelId) { _Notification.ChannelId = channelId; return this; }

            /// <summary>
            /// Every call hands back the same Notification that this builder fills, so a setter
            /// called after Build changes a notification already built; AndroidX's Builder.build
            /// creates a new Notification on each call.
            /// </summary>
            public Notification Build() => _Notification;
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public sealed class RemoteMessage
    {
        readonly Notification _Notification;

        internal RemoteMessage(IDictionary<string, string> data, Notification notification)
        {
            Data = data;
            _Notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        /// <summary>
        /// The notification block; null for a data-only message.
        /// </summary>
        public Notification GetNotification() => _Notification;

        public sealed class Notification
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace WindowsAzure.Messaging
{
    public sealed class NotificationHub
    {
        readonly string _Path;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            if (string.IsNullOrEmpty(notificationHubPath))
                throw new ArgumentException("The notification hub path is empty.", nameof(notificationHubPath));
            if (connectionString?.StartsWith("Endpoint=", StringComparison.Ordinal) != true)
                throw new ArgumentException("The connection string has no Endpoint.", nameof(connectionString));
            _Path = notificationHubPath;
        }

        public NativeRegistration Register(string pnsHandle, params string[] tags)
        {
            Record("native", pnsHandle, tags);
            return new NativeRegistration(pnsHandle);
        }

        public void RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            Record("template " + templateName + " " + template, pnsHandle, tags);
        }

        void Record(string kind, string pnsHandle, string[] tags)
        {
            if (string.IsNullOrEmpty(pnsHandle))
                throw new ArgumentException("The PNS handle is empty.", nameof(pnsHandle));
            Log.Info("NotificationHub", _Path + ": registered " + kind + " for " + pnsHandle + " with tags " + string.Join(",", tags));
        }
    }

    public sealed class NativeRegistration
    {
        internal NativeRegistration(string pnsHandle)
        {
            PNSHandle = pnsHandle;
        }

        public string PNSHandle { get; }
    }
}
